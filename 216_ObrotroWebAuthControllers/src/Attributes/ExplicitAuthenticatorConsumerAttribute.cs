/*
 * Before an MVC action runs, gives the controller an explicit authentication client through
 * IExplicitAuthenticatorConsumer. The client lives in the AuthClient property of the AuthManager
 * for the current HttpContext. It is built by the located IExplicitAuthenticatorFactory only when
 * that property is null, and later runs that obtain the same AuthManager reuse it.
 */
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServicesClients.Authentication.Explicit;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;
using Obrotro.Web.AuthenticationManager;

namespace Obrotro.Web.AuthControllers.Attributes
{
    /// <summary>
    ///     Transfers IExplicitAuthenticator reference to controller(by interface)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Unavoidable")]
    public class ExplicitAuthenticatorConsumerAttribute : ActionFilterAttribute
    {
        #region ActionFilterAttribute

        /// <summary>
        ///     Transfers explicit authentication client reference to controller(by interface)
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            AuthManager am = AuthManager.GetAuthManager(filterContext.HttpContext);
            IExplicitAuthenticatorConsumer authConsumer = filterContext.Controller as IExplicitAuthenticatorConsumer;
            if (authConsumer == null)
            {
                throw new ArgumentOutOfRangeException("filterContext", "Trying to set explicit logic in incorrectly interfaced controller");
            }

            // The factory is consulted only while AuthClient is empty. The result is stored back
            // before it is handed out, so the controller and the AuthManager hold the same
            // reference.
            if (am.AuthClient == null)
            {
                am.AuthClient = ServiceLocation.GetInstanceOrDefault<IExplicitAuthenticatorFactory>().CreateInstance();
            }
            authConsumer.ExplicitAuthenticator = am.AuthClient;
        }

        #endregion
    }
}
