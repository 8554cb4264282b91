namespace Obrotro.Web.Proxy.Filters {
    using System;
    using System.Net;
    using System.Web;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.Web.Proxy.Utilities;

    /// <summary>
    /// This attribute verifies the CSRF token of the request. If it is invalid, it sends a 403.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class CsrfTokenAttribute : AuthorizeAttribute {
        /// <summary>
        /// Gets or sets the Validate member that can be set to false to disable validation 
        /// </summary>
        public bool Validate = true;

        /// <summary>
        /// When overridden, provides an entry point for custom authorization checks.
        /// </summary>
        /// <param name="httpContext">HTTP context</param>
        /// <returns>the authorization status</returns>
        protected override bool AuthorizeCore(HttpContextBase httpContext) {
            if (httpContext == null) {
                throw new ArgumentException("httpContext");
            }

            // Even a successful check may write a new session value and cookie through
            // CsrfToken.Verify.
            return !Validate || CsrfToken.Verify(httpContext);
        }

        /// <summary>
        /// Processes HTTP requests that fail authorization.
        /// </summary>
        /// <param name="filterContext">filter context</param>
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext) {
            // Every failed token check gets a 403, with no challenge or redirect.
            filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
        }
    }
}
