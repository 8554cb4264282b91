/*
 * Gives each controller that the filter decorates one image data cache shared across the whole web
 * application, kept in application state under a fixed key. Before the action runs, the filter
 * reads the cache from application state, creating and storing one if none is there yet, and
 * assigns it to the controller.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System.Web.Mvc;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;

    public class ImageDataCacheWebAppStateProviderAttribute : ActionFilterAttribute
    {
        public static readonly string ImageDataCacheKey = "ImageDataCache";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // The controller must implement IImageDataCacheProvider; otherwise this cast throws
            // InvalidCastException.
            var imageDataCacheProvider = (IImageDataCacheProvider)filterContext.Controller;
            imageDataCacheProvider.ImageDataCache = GetOrCreateIconProvider(filterContext);
        }

        private static IImageDataCache GetOrCreateIconProvider(ControllerContext context)
        {
            var application = context.HttpContext.Application;

            // The as cast yields null both when the key is absent and when it holds another type,
            // and either case leads to a new cache being stored.
            var iconProvider = application[ImageDataCacheKey] as IImageDataCache;

            if (iconProvider == null)
            {
                iconProvider = new ImageDataCache();
                
                // The application lock is held only around the write; the read above is done
                // without it.
                application.Lock();

                try
                {
                    application[ImageDataCacheKey] = iconProvider;
                }
                finally
                {
                    application.UnLock();
                }
            }

            return iconProvider;
        }
    }
}
