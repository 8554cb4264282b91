namespace Obrotro.DesktopAppliance.ConfigLoader
{
    /// <summary>
    /// Authentication end points names.
    /// </summary>
    public class AuthEndPointsConstants
    {
        /// <summary>
        /// The token service
        /// </summary>
        public const string TOKEN_SERVICE = "TokenService";

        /// <summary>
        /// The token validation service
        /// </summary>
        public const string TOKEN_VALIDATION_SERVICE = "TokenValidationService";
    }

    /// <summary>
    /// DS rest end points.
    /// </summary>
    public class EndPointsConstants
    {
        /// <summary>
        /// Lists the resources.
        /// </summary>
        public const string LIST_RESOURCES = "ListResources";
        /// <summary>
        /// Lists the resources with auto provision.
        /// </summary>
        public const string LIST_RESOURCES_WITH_AUTO_PROVISION = "ListResourcesWithAutoProvision";
        /// <summary>
        /// Lists the sessions.
        /// </summary>
        public const string LIST_SESSIONS = "ListSessions";
        /// <summary>
        ///  Disconnects the sessions.
        /// </summary>
        public const string DISCONNECT_SESSIONS = "DisconnectSessions";
        /// <summary>
        /// Logoffs the sessions.
        /// </summary>
        public const string LOGOFF_SESSIONS = "LogOffSessions";
    }
}
