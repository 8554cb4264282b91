using System;
using System.Web.Mvc;
using Obrotro.Web.StoreProxy.Models;

namespace Obrotro.Web.StoreProxy.Attributes
{
    /// <summary>
    /// Attribute for controller or controller method, which uses StoreProxyState
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class StoreProxyStateConsumerAttribute : FilterAttribute, IAuthorizationFilter
    {
        /// <summary>
        /// Called early in the request processing to ensure that the action is authorized
        /// </summary>
        public virtual void OnAuthorization(AuthorizationContext filterContext)
        {
            // As an authorization filter this runs before the action filters, so StoreProxyState
            // is set before anything else uses it; a controller without the interface fails every
            // request.
            var controllerInterface = filterContext.Controller as IStoreProxyStateConsumer;
            if (controllerInterface == null)
            {
                throw new ArgumentOutOfRangeException("filterContext",
                    "Trying to set StoreProxyState in incorrectly interfaced controller");
            }
            var proxyState = StoreProxyState.GetResourcesProxyState(filterContext.HttpContext);
            controllerInterface.StoreProxyState = proxyState;
        }
    }
}
