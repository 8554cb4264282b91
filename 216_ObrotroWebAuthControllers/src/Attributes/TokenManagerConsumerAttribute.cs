/*
 * Hands a token service client to controllers that implement ITokenManagerConsumer before the
 * action executes. The client is stored in the TokenManager property of the AuthManager for the
 * current HttpContext. It is built from the located ITokenManagerFactory only when that property
 * is null, so later runs that get the same AuthManager share one instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServicesClients.Authentication.TokenManager;
using Obrotro.Web.AuthenticationManager;

namespace Obrotro.Web.AuthControllers.Attributes
{
    /// <summary>
    ///     Transfers ITokenManager reference to controller(by interface)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Unavoidable")]
    public class TokenManagerConsumerAttribute : ActionFilterAttribute
    {
        #region ActionFilterAttribute

        /// <summary>
        ///     Transfers token service client reference to controller(by interface)
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            AuthManager am = AuthManager.GetAuthManager(filterContext.HttpContext);
            ITokenManagerConsumer tokenManagerConsumer = filterContext.Controller as ITokenManagerConsumer;
            // A controller lacking ITokenManagerConsumer makes this filter throw
            // ArgumentOutOfRangeException. Applying the attribute to such a controller therefore
            // stops every action it covers.
            if (tokenManagerConsumer == null)
            {
                throw new ArgumentOutOfRangeException("filterContext",
                                                      "Trying to set token service client logic on incorrectly interfaced controller");
            }
            if (am.TokenManager == null)
            {
                am.TokenManager = ServiceLocation.GetInstanceOrDefault<ITokenManagerFactory>().CreateInstance();
            }
            tokenManagerConsumer.TokenManager = am.TokenManager;
        }

        #endregion
    }
}
