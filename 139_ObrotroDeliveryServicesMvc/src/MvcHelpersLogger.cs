using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Mvc.Properties;

namespace Obrotro.DeliveryServices.Mvc
{
    /// <summary>
    /// Logger for helper class Obrotro.DeliveryServices.Mvc.dll
    /// </summary>
    [LoggingConstantsClass]
    public static class MvcHelpersLogger
    {
        /// <summary>
        /// The category of Event Id's that will be used within Mvc Helpers
        /// </summary>
        [LoggingCategory("Mvc Helpers")]
        public static readonly short MvcHelpersCategory = 2;
        
        /// <summary>
        /// No such token manager service is configured in the token manager instance in RouteData
        /// </summary>
        public static readonly short NoSuchTokenManagerServiceCode = 4;

        /// <summary>
        /// No token manager configured in RouteData
        /// </summary>
        public static readonly short NoTokenManagerCode = 5;

        /// <summary>
        /// No token service id configured in RouteData
        /// </summary>
        public static readonly short NoTokenManagerServiceCode = 6;

        /// <summary>
        /// An action within a controller call exception
        /// </summary>
        public static readonly short UnhandledActionExceptionCode = 7;

        /// <summary>
        /// Failed to create a cache with suitable keys and values
        /// </summary>
        public static readonly short FailedToCreateCacheCode = 8;

        /// <summary>
        /// Found a cache whose key and value types match another cache
        /// </summary>
        public static readonly short InconsistentCacheCode = 9;

        /// <summary>
        /// 39004 - 'No token manager has been configured in MVC RouteData. The '{0}/{1}' action requires a token manager be set in RouteData via the key '{2}'. Please ensure that a {2} has been configured in deliveryservicesweb.config for a commercial AccessGateway solution '
        /// </summary>
        /// <param name="controller">Value: '{0}' - the MVC controller that made the action request</param>
        /// <param name="action">Value: '{1}' - the action in {0} that made the invalid request</param>
        /// <param name="routeDataKey">Value: '{2}' - the RouteData entry key holding the token manager</param>
        internal static void NoTokenManagerConfigured(string controller, string action, string routeDataKey)
        {
            // Each helper logs at Information level under MvcHelpersCategory; the event code comes
            // from the matching constant declared above, so renumbering a constant changes the
            // logged event id.
            Logger.LogMessage(NoTokenManagerCode, MvcHelpersCategory, MessageType.Information, null, string.Format(Resources.NoTokenManagerConfigured, controller, action, routeDataKey));
        }

        /// <summary>
        /// 39005 - 'No token manager service service id has been configured in MVC RouteData. The '{0}/{1}' action requires a token manager service be set in RouteData via the key '{2}'. Please ensure that a {2} has been configured in deliveryservicesweb.config for a commercial AccessGateway solution '
        /// </summary>
        /// <param name="controller">Value: '{0}' - the MVC controller that made the action request</param>
        /// <param name="action">Value: '{1}' - the action in {0} that made the invalid request</param>
        /// <param name="routeDataKey">Value: '{2}' - the RouteData entry key holding the service id</param>
        internal static void NoTokenManagerService(string controller, string action, string routeDataKey)
        {
            Logger.LogMessage(NoTokenManagerServiceCode, MvcHelpersCategory, MessageType.Information, null, string.Format(Resources.NoTokenManagerServiceConfigured, controller, action, routeDataKey));
        }

        /// <summary>
        /// 39003 - 'No such token manager service is configured in the token manager for the service id '{2}'. You may need to provision a new tenancy for a commercial AccessGateway solution. The '{0}/{1}' action requires a valid token manager service id be set in RouteData via a key'
        /// </summary>
        /// <param name="controller">Value: '{0}' - the MVC controller that made the action request</param>
        /// <param name="action">Value: '{1}' - the action in {0} that made the invalid request</param>
        /// <param name="serviceId">Value: '{2}' - the token service id looked up that caused the issue</param>
        internal static void NoSuchTokenManagerService(string controller, string action, string serviceId)
        {
            // Here the third format argument is the service id that was looked up, not a RouteData
            // key, matching the '{2}' slot of the resource text.
            Logger.LogMessage(NoSuchTokenManagerServiceCode, MvcHelpersCategory, MessageType.Information, null, string.Format(Resources.NoSuchTokenManagerService, controller, action, serviceId));
        }

        /// <summary>
        /// 39006 - 'An unhandled exception occurred during action '{0}/{1}'. An error response will be returned. The method must be annotated with the System.Web.Mvc.HandeErrorAttribute to supress automatic error logging and error response generation.'
        /// </summary>
        /// <param name="controller">Value: '{0}' - the controller name that called the action</param>
        /// <param name="action">Value: '{1}' - the action that failed to complete successfully</param>
        /// <param name="exception">Any exception that occurred</param>
        internal static void UnhandledActionException(string controller, string action, System.Exception exception)
        {
            // The exception is passed to the logger rather than folded into the message, so its
            // details travel separately from the formatted text.
            Logger.LogMessage(UnhandledActionExceptionCode, MvcHelpersCategory, MessageType.Information, exception, string.Format(Resources.UnhandledActionException, controller, action));
        }

        /// <summary>
        /// 39007 - 'Failed to create cache '{0}' Key '{1}' Value '{2}'. There was no other cache with matching key/value parameters. A new cache was not created. This is a serious error!'
        /// </summary>
        /// <param name="name">Value: '{0}' - name associated with cached elements</param>
        /// <param name="keyType">Value: '{1}' - type of the cache key</param>
        /// <param name="valueType">Value: '{2}' - type of the cached value</param>
        internal static void FailedToCreateCache(string name, System.Type keyType, System.Type valueType)
        {
            // keyType and valueType must not be null, because FullName is read before logging.
            string message = string.Format(Resources.FailedToCreateCache, name, keyType.FullName, valueType.FullName);
            Logger.LogMessage(FailedToCreateCacheCode, MvcHelpersCategory, MessageType.Information, null, message);
        }

        /// <summary>
        /// 39008 - 'A cache '{0}' has been found with Key '{1}' Value '{2}', however there is already another cache with matching key/value parameters. This is a serious error!'
        /// </summary>
        /// <param name="name">Value: '{0}' - name associated with cached elements</param>
        /// <param name="keyType">Value: '{1}' - type of the cache key</param>
        /// <param name="valueType">Value: '{2}' - type of the cached value</param>
        internal static void InconsistentCache(string name, System.Type keyType, System.Type valueType)
        {
            string message = string.Format(Resources.InconsistentCache, name, keyType.FullName, valueType.FullName);
            Logger.LogMessage(InconsistentCacheCode, MvcHelpersCategory, MessageType.Information, null, message);
        }


    }
}
