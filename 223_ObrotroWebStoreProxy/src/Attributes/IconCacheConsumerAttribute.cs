using System;
using System.Web.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.IconCache;

namespace Obrotro.Web.StoreProxy.Attributes
{
    /// <summary>
    /// Attribute for controller or controller method, which uses Icon Cache
    /// </summary>
    [AttributeUsage(AttributeTargets.Class|AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class IconCacheConsumerAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Is called before the controller action executes and hands the icon cache
        /// to the controller.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // The factory is located on every action, so a null from GetInstance fails the request
            // here rather than leaving the controller with no cache.
            var iconCache = ServiceLocation.GetInstanceOrDefault<IIconCacheFactory>().GetInstance();
            if (iconCache == null)
            {
                throw new ArgumentOutOfRangeException("filterContext",
                                                      "The icon cache implementation is not not set in the application state.");
            }
            // The cache can only be handed over through IIconCacheConsumer; putting this attribute
            // on a controller that lacks it throws for every action.
            var iconCacheControllerInterface = filterContext.Controller as IIconCacheConsumer;
            if (iconCacheControllerInterface == null)
            {
                throw new ArgumentOutOfRangeException("filterContext",
                                                      "Trying to set IIconCache in incorrectly interfaced controller not supporting IIconCacheConsumer");
            }
            iconCacheControllerInterface.IconCache = iconCache;
        }
    }
}
