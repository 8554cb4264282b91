namespace Obrotro.DeliveryServices.Authentication.Certificate.Diagnostics
{
    using Logging.Attributes;
    using Logging.Common;
    using Security.Authentication;

    /// <summary>
    /// Helper class for Certificate authentication diagnostic messages.
    /// </summary>
    [LoggingConstantsClass]
    public class LogHelper
    {
        /// <summary>
        /// Logging category for certificate authentication logs
        /// </summary>
        [LoggingCategory("Certificate Authentication")]
        public static readonly short CertificateAuthenticationCategory = 1020;

        /// <summary>
        /// The Event Code for Certificate authentication success
        /// </summary>
        public static short AuthenticationSucceededInformationCode = 1;

        /// <summary>
        /// The Event Code for Certificate authentication failure
        /// </summary>
        public static short AuthenticationFailedInformationCode = 2;

        /// <summary>
        /// Logs an authentication failure event.
        /// </summary>
        /// <param name="certificateSubject">The subject of the authenticating certificate</param>
        /// <param name="result">The authentication result</param>
        public static void LogAuthenticationFailed(string certificateSubject, AuthenticationResult result)
        {
            // A null subject is logged as "<Unknown>" so the message formatting never receives
            // null.
            var subject = certificateSubject ?? "<Unknown>";
            // A null result is reported as a generic Error status rather than throwing while
            // logging.
            var status = result == null ? AuthenticationStatus.Error : result.AuthenticationStatus;
            TraceHelper.Tracer.WriteError(
                "Certificate Authentication failed for certificate subject {0} with error {1}", subject, status);
            // Written to the event log under the certificate category as well as to the trace,
            // using the failure event code 2.
            Logger.LogMessage(
                LogHelper.AuthenticationFailedInformationCode,
                LogHelper.CertificateAuthenticationCategory,
                MessageType.Error,
                null,
                string.Format(Resources.AuthenticationFailedFormat, subject, status));
        }

        /// <summary>
        /// Logs an authentication success event.
        /// </summary>
        /// <param name="userInfo">The user info corresponding to the authenticated user</param>
        public static void LogAuthenticationSucceeded(UserInfo userInfo)
        {
            // A null user info is logged as "<Unknown>" so the success log never throws.
            var userIdentity = userInfo == null ? "<Unknown>" : userInfo.UserIdentity;
            TraceHelper.Tracer.WriteInformation("Certificate Authentication succeeded for username: {0}", userIdentity);
            // Uses event code 1 so successes and failures can be filtered apart within the same
            // category.
            Logger.LogMessage(
                LogHelper.AuthenticationSucceededInformationCode,
                LogHelper.CertificateAuthenticationCategory,
                MessageType.Information,
                null,
                string.Format(Resources.AuthenticationSucceededFormat, userIdentity));
        }
    }
}
