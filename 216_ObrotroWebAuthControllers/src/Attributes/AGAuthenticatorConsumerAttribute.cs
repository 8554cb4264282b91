/*
 * Runs before an MVC action to hand the controller an AG authenticator through
 * IAGAuthenticatorConsumer. The authenticator is kept on the AuthManager obtained for the current
 * HttpContext. It is created from the located IAGAuthenticatorFactory only when that slot is
 * empty, so later runs that get the same AuthManager reuse it instead of building another.
 */
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServicesClients.Authentication.AG;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;
using Obrotro.Web.AuthenticationManager;

namespace Obrotro.Web.AuthControllers.Attributes
{
    /// <summary>
    ///     Transfers IAGAuthenticator reference to controller(by interface)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Unavoidable")]
    public class AGAuthenticatorConsumerAttribute : ActionFilterAttribute
    {
        #region ActionFilterAttribute

        /// <summary>
        ///     Transfers AG authenticator reference to controller(by interface)
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            AuthManager am = AuthManager.GetAuthManager(filterContext.HttpContext);
            // A controller that does not implement the consumer interface yields null here, and
            // the filter then throws, so the action never runs.
            IAGAuthenticatorConsumer authConsumer = filterContext.Controller as IAGAuthenticatorConsumer;
            if (authConsumer == null)
            {
                throw new ArgumentOutOfRangeException("filterContext", "Trying to set AG logic in incorrectly interfaced controller");
            }
            if (am.AgAuthenticator == null)
            {
                am.AgAuthenticator = ServiceLocation.GetInstanceOrDefault<IAGAuthenticatorFactory>().CreateInstance();
            }
            authConsumer.AGAuthenticator = am.AgAuthenticator;
        }
        #endregion
    }
}
