namespace Obrotro.Web.Proxy.Filters {
    using System;
    using System.Net;
    using System.Web;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServicesClients.Utilities;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.Web.Proxy.Utilities;

    /// <summary>
    /// This attribute verifies whether a service token can be obtained for the current controller action. If the
    /// client is unauthenticated, it sends a challenge; otherwise, on failure, it sends a 500.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class ServiceTokenAttribute : AuthorizeAttribute {
        /// <summary>
        /// Private object keys cannot collide with other Items entries, since only this class holds
        /// the references.
        /// </summary>
        private static readonly object TokenProviderKey = new object();
        private static readonly object UnAuthenticatedKey = new object();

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

            // The controller must implement IServiceTokenProvider, otherwise this throws instead
            // of denying the request.
            var tokenProvider = filterContext.Controller as IServiceTokenProvider;

            if (tokenProvider == null) {
                throw new ArgumentException("filterContext.Controller");
            }

            // This must be stored before base.OnAuthorization, which calls AuthorizeCore to read
            // it back.
            filterContext.HttpContext.Items[TokenProviderKey] = tokenProvider;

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

            RequestTokenResponse requestTokenResponse;
            ObneZoChallenge obneZoChallenge;
            // The provider stored by OnAuthorization is read back from Items here.
            var tokenProvider = (IServiceTokenProvider)httpContext.Items[TokenProviderKey];
            tokenProvider.GetServiceTokenOrChallenge(out requestTokenResponse, out obneZoChallenge);

            // A challenge takes precedence over any token returned alongside it. The flag tells
            // HandleUnauthorizedRequest to send a challenge instead of a 500.
            if (obneZoChallenge != null) {
                httpContext.Items[UnAuthenticatedKey] = true;
                return false;
            }

            // With no challenge and no token, the request falls through to a 500.
            return requestTokenResponse != null;
        }

        /// <summary>
        /// Processes HTTP requests that fail authorization.
        /// </summary>
        /// <param name="filterContext">filter context</param>
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            // Only the presence of the key is checked, not its value.
            if (filterContext.HttpContext.Items.Contains(UnAuthenticatedKey)) {
                filterContext.Result = new WebReceiverChallenge();
            } else {
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }
    }
}
