namespace Obrotro.DeliveryServices.Security.Authentication.Configuration
{
    /// <summary>
    /// Configuration Settings for Authentication Logic... 
    /// </summary>
    public class AuthenticationSettings
    {
        /// <summary>
        /// The required logging level for when authenticating
        /// </summary>
        public LogLevel LoggingLevel { get; set; }

        /// <summary>
        /// Determines whether account errors should be hidden from users
        /// </summary>
        public bool HideAccountErrors { get; set; }

        /// <summary>
        /// The different logging levels
        /// </summary>
        public enum LogLevel
        {
            /// <summary>
            /// Disables logging
            /// </summary>
            None = 0,

            /// <summary>
            /// Instructs logger to log only errors
            /// </summary>
            Failures = 1,

            /// <summary>
            /// Instructs logger to log all, including successful logins
            /// </summary>
            All = 2,

            // The names other versions' callers use for the same levels.
            Off = None,
            Failure = Failures,
            Success = All,
            Info = All,
            Verbose = All,
            Full = All,
        }
    }
}
