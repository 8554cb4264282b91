/*
 * Runs discovery before each action it decorates, acting as an MVC authorization filter. If
 * discovery throws, it logs the exception and sets a 500 result, which stops the action from
 * running. On success it leaves the result unset, so the request goes on.
 */
namespace Obrotro.Web.Proxy.Filters {
    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
    using Obrotro.Web.DeliveryServicesProxy.Logging;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.Web.Proxy.Utilities;

    /// <summary>
    /// Ensures that discovery is done before the request is processed. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class DiscoveryComplete : FilterAttribute, IAuthorizationFilter
    {
        #region Public Methods

        /// <summary>
        /// Called when a process requests authorization from a MVC Filter
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        public virtual void OnAuthorization(AuthorizationContext filterContext)
        {
            try {
                Discovery.RunDiscovery();
            }
            catch (Exception e) {
                Logger.LogRunDiscoveryFailure(e);
                // Setting Result in an authorization filter short-circuits the pipeline, so the
                // action never runs after a failed discovery.
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }
        #endregion

        #region Instance Variables
        /// <summary>
        /// It uses the same source name as the other filters' trace sources, so their output shares
        /// one trace configuration.
        /// </summary>
        private static readonly TraceSource FiltersTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Filters");
        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(FiltersTraceSource);
        #endregion
    }
}
