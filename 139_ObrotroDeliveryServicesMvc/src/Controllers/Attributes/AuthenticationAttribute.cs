using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes
{
    /// <summary>
    /// Modification from the built-in Authorize attribute to use HTTP Status 403(Forbidden) as the default case.
    /// http://stackoverflow.com/questions/4362543/modify-asp-net-mvc-authorize-so-that-returns-403-instead-of-default-302
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class AuthenticationAttribute : AuthorizeAttribute
    {
        /// <summary>
        /// Override is static, so setting it replaces the authorization check for every instance in
        /// the process.
        /// </summary>
        public delegate void Authenticator(AuthorizationContext context);
        public static Authenticator Override { get; set; }
        private readonly Authenticator authenticator;

        public AuthenticationAttribute()
            : base()
        {
            // The base AuthorizeAttribute check is captured as a delegate, so it can be swapped
            // for Override at call time.
            authenticator = new Authenticator(base.OnAuthorization);
        }

        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            // Call auth using normal rules, unless an override is provided - for testing or to
            // bypass login requirements for certain action methods
            if (Override == null)
            {
                authenticator(filterContext);
            }
            else
            {
                Override(filterContext);
            }

            var user = filterContext.HttpContext == null ? null : filterContext.HttpContext.User;
            var identity = user == null ? null : user.Identity;
            var name = identity == null ? null : identity.Name;
            // An unauthorized result is replaced with 403 after the trace lines below. Any other
            // result, including null, counts as success.
            if (filterContext.Result is HttpUnauthorizedResult)
            {
                if (TraceHelper.Tracer.TraceWarning)
                {
                    if (user == null)
                    {
                        TraceHelper.Tracer.WriteWarning("OnAuthorization: No user could be found to authenticate");
                    }
                    else if (identity == null)
                    {
                        // This branch is reached only when a user exists but its identity is null.
                        TraceHelper.Tracer.WriteWarning("OnAuthorization: User is unauthenticated or not in roles '{0}'", Roles);
                    }
                    else if (!identity.IsAuthenticated)
                    {
                        TraceHelper.Tracer.WriteWarning("OnAuthorization: User '{0}' is not authenticated", name);
                    }
                    else
                    {
                        TraceHelper.Tracer.WriteWarning("OnAuthorization: User '{0}' is not in roles '{1}'", name, Roles);
                    }
                }

                // the authorization has happened (it has side-effects and populates user),
                // so overwrite the response when things weren't valid.
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
            }
            else
            {
                TraceHelper.Tracer.WriteVerbose("OnAuthorization: User '{0}' was authenticated", name ?? "?");
            }
        }
    }
}
