namespace Obrotro.Web.Proxy.Filters {
    using System;
    using System.Net;
    using System.Web;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.Web.Proxy.Utilities;

    /// <summary>
    /// This attribute verifies whether the current controller action has already been authenticated. If not, it sends
    /// a 403.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class AuthTokenAttribute : AuthorizeAttribute {
        /// <summary>
        /// Gets or sets the Validate member that can be set to false to disable validation 
        /// </summary>
        public bool Validate = true;

        /// <summary>
        /// Called when authorization occurs. This is the first customizable method that is called during the 
        /// authorization process. The action filter implementation can use this method to perform custom 
        /// authorization checks or to do such things as force HTTPS usage. 
        /// </summary>
        /// <param name="filterContext">filter context</param>
        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            if (filterContext == null) {
                throw new ArgumentException("filterContext");
            }

            // The controller itself must supply the token. A controller without IAuthTokenProvider
            // throws rather than getting a 403.
            var tokenProvider = filterContext.Controller as IAuthTokenProvider;

            if (tokenProvider == null) {
                throw new ArgumentException("filterContext.Controller");
            }

            // AuthorizeCore only receives HttpContextBase, so the provider is passed through Items
            // under the interface type. This must run before base.OnAuthorization, which calls
            // AuthorizeCore.
            filterContext.HttpContext.Items[typeof(IAuthTokenProvider)] = tokenProvider;

            base.OnAuthorization(filterContext);
        }

        /// <summary>
        /// When overridden, provides an entry point for custom authorization checks.
        /// </summary>
        /// <param name="httpContext">HTTP context</param>
        /// <returns>the authorization status</returns>
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            if (httpContext == null) {
                throw new ArgumentException("httpContext");
            }

            if (!this.Validate) {
                return true;
            }

            var tokenProvider = httpContext.Items[typeof(IAuthTokenProvider)] as IAuthTokenProvider;

            // A provider missing from Items is treated as a denial, not an error.
            if (tokenProvider == null) {
                return false;
            }

            var requestTokenResponse = tokenProvider.GetAuthToken();

            // A null token and a token whose IsValid is false are both denied.
            return requestTokenResponse != null && requestTokenResponse.IsValid;
        }

        /// <summary>
        /// Processes HTTP requests that fail authorization.
        /// </summary>
        /// <param name="filterContext">filter context</param>
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
        }
    }
}
