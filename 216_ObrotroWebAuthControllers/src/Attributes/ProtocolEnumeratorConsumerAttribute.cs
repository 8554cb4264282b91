/*
 * Supplies controllers that implement IProtocolEnumeratorConsumer with a protocol enumerator just
 * before their action executes. The enumerator is cached in the ProtocolEnumerator property of the
 * AuthManager returned for the request's HttpContext. It is created through the located
 * IProtocolEnumeratorFactory only when that property is still null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.Web.AuthenticationManager;

namespace Obrotro.Web.AuthControllers.Attributes
{
    /// <summary>
    ///     Transfers IProtocolEnumerator reference to controller(by interface)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Unavoidable")]
    public class ProtocolEnumeratorConsumerAttribute : ActionFilterAttribute
    {
        #region ActionFilterAttribute

        /// <summary>
        ///     Transfers protocol enumerator client reference to controller(by interface)
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            AuthManager am = AuthManager.GetAuthManager(filterContext.HttpContext);
            // This check comes after the AuthManager lookup but before any factory call, so a
            // wrongly typed controller fails with ArgumentOutOfRangeException without an
            // enumerator being created.
            IProtocolEnumeratorConsumer protocolConsumer = filterContext.Controller as IProtocolEnumeratorConsumer;
            if (protocolConsumer == null)
            {
                throw new ArgumentOutOfRangeException("filterContext", "Trying to set protocol enumerator logic on incorrectly interfaced controller");
            }
            if (am.ProtocolEnumerator == null)
            {
                am.ProtocolEnumerator = ServiceLocation.GetInstanceOrDefault<IProtocolEnumeratorFactory>().CreateInstance();
            }
            // Because the assignment follows the null check, the controller receives the instance
            // now stored on the AuthManager.
            protocolConsumer.ProtocolEnumerator = am.ProtocolEnumerator;
        }

        #endregion
    }
}
