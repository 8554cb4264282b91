namespace Obrotro.Web.DeliveryServicesProxy.Config
{
    /// <summary>
    /// Ids looked up in the store endpoints list. The match ignores case, so "logoffsessions" would
    /// also match LOGOFF_SESSIONS.
    /// </summary>
    public class EndPointsConstants
    {
        /// <summary>
        ///     Endpoint to list resources
        /// </summary>
        public const string LIST_RESOURCES = "ListResources";

        /// <summary>
        ///     Endpoint to to list resource with auto provision 
        /// </summary>
        public const string LIST_RESOURCES_WITH_AUTO_PROVISION = "ListResourcesWithAutoProvision";

        /// <summary>
        ///     Endpoint to list sessions
        /// </summary>
        public const string LIST_SESSIONS = "ListSessions";

        /// <summary>
        ///     Endpoint to disconnect session
        /// </summary>
        public const string DISCONNECT_SESSIONS = "DisconnectSessions";

        /// <summary>
        ///     Endpoint to logoff session
        /// </summary>
        public const string LOGOFF_SESSIONS = "LogOffSessions";
    }

    /// <summary>
    /// Ids looked up in the auth endpoints list; an id that is not present leaves the matching
    /// service URL null.
    /// </summary>
    public class AuthEndPointsConstants
    {
        /// <summary>
        ///     Endpoint to login
        /// </summary>
        public const string TOKEN_SERVICE = "TokenService";

        /// <summary>
        ///     Endpoint to validate tokens
        /// </summary>
        public const string TOKEN_VALIDATION_SERVICE = "TokenValidationService";
    }
}
