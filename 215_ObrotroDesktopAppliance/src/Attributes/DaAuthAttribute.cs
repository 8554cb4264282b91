/*
 * Guards controller actions by the primary authentication token. OnAuthorization captures the
 * controller as the token provider in the request items and then hands off to the MVC
 * authorization pipeline. That pipeline's AuthorizeCore reads the provider back and passes only
 * when a valid token exists. A failed check yields a DesktopApplianceChallenge result that is sent
 * with no-cache headers.
 */
using System;
using System.Web;
using System.Web.Mvc;

using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Web.IconCache;
using Obrotro.Web.Proxy.Filters;
using IAuthTokenProvider = Obrotro.Web.Proxy.Filters.IAuthTokenProvider;

using Obrotro.DesktopAppliance.Helpers;

namespace Obrotro.DesktopAppliance.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class DaAuthAttribute : AuthorizeAttribute
    {
        /// <summary>
        /// When set to false, AuthorizeCore accepts every request without looking at any token.
        /// </summary>
        public bool Validate = true;

        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            if (filterContext == null)
                throw new ArgumentException("filterContext");

            // The provider is kept in the request items because AuthorizeCore only receives the HTTP
            // context, so OnAuthorization must run first.
            var tokenProvider = filterContext.Controller as IAuthTokenProvider;

            if (tokenProvider == null)
                throw new ArgumentException("filterContext.Controller");

            filterContext.HttpContext.Items[typeof(DaAuthAttribute)] = tokenProvider;

            base.OnAuthorization(filterContext);
        }

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            if (httpContext == null)
                throw new ArgumentException("httpContext");

            if (!Validate)
                return true;

            var tokenProvider = (IAuthTokenProvider)httpContext.Items[typeof(DaAuthAttribute)];
            var result = tokenProvider.GetAuthToken();
            // A missing token and an invalid one both count as unauthorized, which makes the base
            // class call HandleUnauthorizedRequest.
            return result != null && result.IsValid;
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            // The past expiry, no-cache and no-store settings together keep browsers and proxies
            // from reusing the challenge response after the user signs in.
            filterContext.HttpContext.Response.Cache.SetExpires(DateTime.Now.AddYears(-30));
            filterContext.HttpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            filterContext.HttpContext.Response.Cache.SetNoStore();
            filterContext.Result = new DesktopApplianceChallenge();
        }
    }
}
