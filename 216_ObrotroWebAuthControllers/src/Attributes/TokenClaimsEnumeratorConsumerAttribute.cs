/*
 * Gives controllers implementing ITokenClaimsEnumeratorConsumer a token claims enumerator before
 * their action runs. The enumerator is kept in ASP.NET session state under a fixed key. One is
 * created through the located ITokenClaimsEnumeratorFactory when the session lacks it, so later
 * requests in the same session reuse that instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServicesClients.TokenValidation;

namespace Obrotro.Web.AuthControllers.Attributes
{
    /// <summary>
    ///     Transfers ITokenClaimsEnumerator reference to controller(by interface)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Unavoidable")]
    public class TokenClaimsEnumeratorConsumerAttribute : ActionFilterAttribute
    {
        
        /// <summary>
        /// Any code that reads or removes this session entry must use this same key.
        /// </summary>
        public const string TOKEN_CLAIMS_ENUMERATOR_SESSION_KEY = "TokenClaimsEnumeratorSessionKey";

        #region ActionFilterAttribute

        /// <summary>
        ///     Transfers token claims enumerator reference to controller(by interface) and creates a new one and stores it if none available
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            ITokenClaimsEnumeratorConsumer enumConsumer = filterContext.Controller as ITokenClaimsEnumeratorConsumer;
            if (enumConsumer == null)
            {
                throw new ArgumentOutOfRangeException("filterContext", "Trying to set explicit logic in incorrectly interfaced controller");
            }
            
            // Session state must be available for the request. Without an HttpContext or Session,
            // the filter throws ArgumentNullException before any enumerator is created.
            if( filterContext.HttpContext == null || filterContext.HttpContext.Session == null )
                throw new ArgumentNullException();

            // The as cast makes a missing entry and an entry of another type both read as null.
            // Either case leads to a new enumerator that overwrites the slot.
            ITokenClaimsEnumerator authEnumerator = filterContext.HttpContext.Session[TOKEN_CLAIMS_ENUMERATOR_SESSION_KEY] as ITokenClaimsEnumerator;

            if( authEnumerator == null )
            {
                authEnumerator = ServiceLocation.GetInstanceOrDefault<ITokenClaimsEnumeratorFactory>().CreateInstance();
                filterContext.HttpContext.Session[TOKEN_CLAIMS_ENUMERATOR_SESSION_KEY] = authEnumerator;
            }

            enumConsumer.TokenClaimsEnumerator = authEnumerator;
        }

        #endregion
    }
}
