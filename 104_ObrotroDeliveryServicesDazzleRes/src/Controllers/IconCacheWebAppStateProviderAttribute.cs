/*
 * Before each action runs, hands the controller one image cache kept in web application state
 * under a fixed key. The first request that finds no cache there creates one and stores it, so
 * later requests in the same web app reuse that instance.
 */
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Filter to demand create a icon provider per web app instance.
    /// </summary>
    public class IconCacheWebAppStateProviderAttribute : ActionFilterAttribute
    {
        private const string IMAGE_CACHE_KEY = "ImageCache";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // The controller must implement IIconCacheProvider, or this cast throws
            // InvalidCastException.
            var provider = (IIconCacheProvider)filterContext.Controller;
            provider.ImageCache = GetOrCreateIconProvider(filterContext);
        }

        private static IImageCache GetOrCreateIconProvider(ControllerContext context)
        {
            HttpApplicationStateBase state = context.HttpContext.Application;
            var cache = state[IMAGE_CACHE_KEY] as IImageCache;
            if (cache == null)
            {
                cache = new ImageCache();
                // Only the store is locked; the lookup above runs unlocked. The finally block
                // releases the lock even if the assignment throws.
                state.Lock();
                try
                {
                    state[IMAGE_CACHE_KEY] = cache;
                }
                finally
                {
                    state.UnLock();
                }
            }
            return cache;
        }
    }
}
