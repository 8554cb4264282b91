using System;
using System.Net;
using System.Security.Principal;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    /// <summary>
    /// Attribute that enforces integrated Windows authentication on the request.
    /// </summary>
    /// <remarks>
    /// The authentication is required, and the identity of the user is passed on to the consumer.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class IntegratedWindowsAuthenticationRequiredAttribute : ActionFilterAttribute
    {
        private readonly Tracer tracer;

        public IntegratedWindowsAuthenticationRequiredAttribute() : this(TraceHelper.Tracer)
        {
        }

        protected IntegratedWindowsAuthenticationRequiredAttribute(Tracer tracer)
        {
            this.tracer = tracer;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext == null)
            {
                throw new ArgumentNullException("filterContext");
            }

            // Ensure consumer defines desired presence of identity information
            if (filterContext.HttpContext == null || filterContext.HttpContext.Request == null ||
                filterContext.Controller == null || !(filterContext.Controller is IIntegratedWindowsAuthenticationConsumer))
            {
                tracer.WriteError("Invalid filter context");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                return;
            }

            // Integrated Windows Authentication is configured for the failure to authenticate being a 401(not authenticated) response.
            // The obvious HTTP status code to return is thus 403(Forbidden).
            // Reference: http://blogs.msdn.com/b/david.wang/archive/2006/03/26/howto-detect-iis-windows-authentication-is-working.aspx 
            var user = filterContext.HttpContext.User;
            if (user == null)
            {
                tracer.WriteError("Not an authenticated request");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }
            // Non-Windows identities, such as forms authentication, are refused even when they are
            // authenticated.
            var identity = user.Identity as WindowsIdentity;
            if (identity == null)
            {
                tracer.WriteError("Request not authenticated with a WindowsIdentity");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }
            // Anonymous and Guest logons are both refused with 403.
            if (!identity.IsAuthenticated || identity.IsGuest)
            {
                tracer.WriteError("Request was not authenticated, or was the Guest user");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }
            // A security identifier is required, so the consumer always receives an identity that
            // has a SID.
            if (identity.User == null)
            {
                tracer.WriteError("Request was authenticated, but did not result in a valid security identifier");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
                return;
            }

            // Everything checks out, pass the user on to consumers               
            var consumer = filterContext.Controller as IIntegratedWindowsAuthenticationConsumer;
            consumer.RequestUserIdentity = identity;
        }
    }
}
