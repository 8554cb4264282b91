/*
 * Records each authentication and password-change outcome twice: once as trace text through the
 * shared tracer and once as an event through Logger, tagged with the category and one of the codes
 * below. The authenticator base decides which results reach the two attempt methods and calls the
 * two exception methods from its catch blocks. A null userInfo appears as "<unknown>" in traces
 * and as Resources.Unknown in events. Every result is dereferenced without a check, so it must be
 * non-null.
 */
namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics
{
    using System;
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Explicit.Delegated.Server.Properties;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Security.Authentication;

    [LoggingConstantsClass]
    [Localizable(false)]
    public class ExplicitLogger
    {
        /// <summary>
        /// Each event is filed under category 1500. Codes 1 and 2 are logged as Information and
        /// codes 3 and 4 as Error.
        /// </summary>
        [LoggingCategory("Delegated Explicit Authentication")]
        public static readonly short DelegatedExplicitCategory = 1500;

        public static readonly short AuthenticationAttemptInformationCode = 1;

        public static readonly short ChangePasswordAttemptInformationCode = 2;

        public static readonly short AuthenticationThrewExceptionErrorCode = 3;

        public static readonly short ChangePasswordThrewExceptionErrorCode = 4;

        /// <summary>
        /// Selects one of three event formats. If expiry was requested and a warning is present,
        /// the event includes the days until expiry and the expiry time. If it was requested but is
        /// missing, a warning trace is written and the "expected" format is used. If it was not
        /// requested, the plain format is used. Every one of these events is Information, even for
        /// failed attempts.
        /// </summary>
        public static void AuthenticationAttempt(
            UserInfo userInfo, bool obtainExpiryInformation, AuthenticationResult result)
        {
            // On success this is an empty string, so the event text carries no error part; on
            // failure it is the WindowsErrorCode formatted by a resource template.
            string windowsErrorCode = result.IsSuccess()
                                          ? string.Empty
                                          : string.Format(Resources.WindowsErrorCodeFormat, result.WindowsErrorCode);

            // Unlike the event text, the trace always prints a number, so a successful result
            // shows "Windows Error: 0" whatever code the result holds.
            ExplicitTracer.Tracer.WriteInformation(
                string.Format(
                    "An authentication attempt was made for user: {0} resulting in: {1} (Windows Error: {2})",
                    userInfo == null ? "<unknown>" : userInfo.Username,
                    result.AuthenticationStatus,
                    result.IsSuccess() ? 0 : result.WindowsErrorCode));

            if (obtainExpiryInformation)
            {
                if (result.PasswordInfo != null && result.PasswordInfo.PasswordExpiryWarning != null)
                {
                    ExplicitTracer.Tracer.WriteInformation(
                        string.Format(
                            "Expiry information was requested: Password Warning Required: true, days until expiry {0}, expiry time {1}", 
                            result.PasswordInfo.PasswordExpiryWarning.DaysUntilExpiry, 
                            result.PasswordInfo.PasswordExpiryWarning.ExpiryTime));

                    Logger.LogMessage(
                        AuthenticationAttemptInformationCode, 
                        DelegatedExplicitCategory, 
                        MessageType.Information, 
                        null, 
                        string.Format(
                            Resources.AuthenticationAttemptExpiryInfoFormat, 
                            userInfo == null ? Resources.Unknown : userInfo.Username, 
                            result.AuthenticationStatus, 
                            windowsErrorCode, 
                            result.PasswordInfo.PasswordExpiryWarning.DaysUntilExpiry, 
                            result.PasswordInfo.PasswordExpiryWarning.ExpiryTime));
                }
                else
                {
                    // This path writes a warning trace, but the event is still logged as
                    // Information with code 1.
                    ExplicitTracer.Tracer.WriteWarning(
                        "Expiry information was requested, but none was returned");

                    Logger.LogMessage(
                    AuthenticationAttemptInformationCode,
                    DelegatedExplicitCategory,
                    MessageType.Information,
                    null,
                    string.Format(
                        Resources.AuthenticationAttemptNoExpiryInfoWhenExpectedFormat,
                        userInfo == null ? Resources.Unknown : userInfo.Username,
                        result.AuthenticationStatus,
                        windowsErrorCode));
                }
            }
            else
            {
                Logger.LogMessage(
                    AuthenticationAttemptInformationCode, 
                    DelegatedExplicitCategory, 
                    MessageType.Information, 
                    null, 
                    string.Format(
                        Resources.AuthenticationAttemptNoExpiryInfoFormat, 
                        userInfo == null ? Resources.Unknown : userInfo.Username, 
                        result.AuthenticationStatus, 
                        windowsErrorCode));
            }
        }

        /// <summary>
        /// Only the username and status are recorded; the result carries no Windows error code into
        /// this message.
        /// </summary>
        public static void ChangePasswordAttempt(UserInfo userInfo, ChangePasswordResult result)
        {
            ExplicitTracer.Tracer.WriteInformation(
                string.Format(
                    "An attempt was made for user: {0} to change their password resulting in: {1}", 
                    userInfo == null ? "<unknown>" : userInfo.Username, 
                    result.ChangePasswordStatus));

            Logger.LogMessage(
                ChangePasswordAttemptInformationCode, 
                DelegatedExplicitCategory, 
                MessageType.Information, 
                null, 
                string.Format(
                    Resources.ChangePasswordAttemptFormat, 
                    userInfo == null ? Resources.Unknown : userInfo.Username, 
                    result.ChangePasswordStatus));
        }

        /// <summary>
        /// The full exception text goes into the trace. The exception object is passed to Logger
        /// separately, while the event message holds only the username.
        /// </summary>
        public static void AuthenticationThrewException(UserInfo userInfo, Exception exception)
        {
            ExplicitTracer.Tracer.WriteError(
                string.Format(
                    "The following error occurred during authentication for user: {0}\r\n{1}", 
                    userInfo == null ? "<unknown>" : userInfo.Username, 
                    exception));

            Logger.LogMessage(
                AuthenticationThrewExceptionErrorCode, 
                DelegatedExplicitCategory, 
                MessageType.Error, 
                exception, 
                string.Format(
                    Resources.AuthenticationThrewExceptionFormat, 
                    userInfo == null ? Resources.Unknown : userInfo.Username));
        }

        /// <summary>
        /// Mirrors AuthenticationThrewException, but uses error code 4 and the change-password
        /// formats.
        /// </summary>
        public static void ChangePasswordThrewException(UserInfo userInfo, Exception exception)
        {
            ExplicitTracer.Tracer.WriteError(
                string.Format(
                    "The following error occurred during change password for user: {0}\r\n{1}", 
                    userInfo == null ? "<unknown>" : userInfo.Username, 
                    exception));

            Logger.LogMessage(
                ChangePasswordThrewExceptionErrorCode, 
                DelegatedExplicitCategory, 
                MessageType.Error, 
                exception, 
                string.Format(
                    Resources.ChangePasswordThrewExceptionFormat, 
                    userInfo == null ? Resources.Unknown : userInfo.Username));
        }
    }
}
