/*
 * Collects the service's failure logging in one place. Each method first writes an error line to
 * the shared auth tracer, then sends one message through Logger. That message carries a fixed
 * code, the shared category 1001 and a text from the resources. Token-for-service, refresh,
 * destroy and choices failures are logged as Critical. A missing relying party, or having no
 * authentication methods deployed and enabled, is logged as Warning. When there is an exception,
 * it is attached to the message.
 */
using System;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;

namespace Obrotro.DeliveryServices.Authentication.Services.Helpers
{
    [LoggingConstantsClass]
    public static class AuthCoreLogger
    {
        // Message definitions.
        // WARNING: DO NOT change the ID codes!

        [LoggingCategoryAttribute("Obrotro Authentication Service")]
        public static readonly short AuthenticationCoreCategory = 1001;

        /// <summary>
        /// Together with AuthenticationCoreCategory, these codes identify each message, and each
        /// method uses exactly one of them.
        /// </summary>
        private const short TokenForServiceFailedCode = 1;
        private const short TokenRefreshFailedCode = 2;
        private const short TokenDestroyFailedCode = 3;
        private const short RequestTokenChoicesFailedCode = 4;
        private const short RelyingPartyNotFoundCode = 5;
        private const short NoDeployedAndEnabledAuthenticationMethodsCode = 6;

        /// <summary>
        /// Comes from AuthTracer, the same source the controller uses, so trace lines from here go
        /// to the same trace.
        /// </summary>
        private static readonly Tracer tracer = AuthTracer.Tracer;

        /// <summary>
        /// The tracer call comes before Logger.LogMessage, so the trace line is written even if the
        /// logging call throws.
        /// </summary>
        public static void TokenForServiceFailed(Exception ex)
        {
            tracer.WriteError("Token-For-Service failed: {0}", ex);

            Logger.LogMessage(
                TokenForServiceFailedCode,
                AuthenticationCoreCategory,
                MessageType.Critical,
                ex,
                Properties.Resources.TokenForServiceFailed);
        }

        public static void TokenRefreshFailed(Exception ex)
        {
            tracer.WriteError("Token Refresh failed: {0}", ex);

            Logger.LogMessage(
                TokenRefreshFailedCode,
                AuthenticationCoreCategory,
                MessageType.Critical,
                ex,
                Properties.Resources.TokenRefreshFailed);
        }

        public static void TokenDestroyFailed(Exception ex)
        {
            tracer.WriteError("Token Destroy failed: {0}", ex);

            Logger.LogMessage(
                TokenDestroyFailedCode,
                AuthenticationCoreCategory,
                MessageType.Critical,
                ex,
                Properties.Resources.TokenDestroyFailed);
        }

        /// <summary>
        /// Here ex may be null, and the message is logged with code 4 either way.
        /// </summary>
        public static void RequestTokenChoicesFailed(Exception ex)
        {
            tracer.WriteError("Request Choices failed: {0}", ex);

            if (ex == null)
            {
                Logger.LogMessage(
                    RequestTokenChoicesFailedCode,
                    AuthenticationCoreCategory,
                    MessageType.Critical,
                    null,
                    Properties.Resources.RequestTokenChoicesFailed);
            }
            else
            {
                Logger.LogMessage(
                    RequestTokenChoicesFailedCode,
                    AuthenticationCoreCategory,
                    MessageType.Critical,
                    ex,
                    Properties.Resources.RequestTokenChoicesFailed);
            }
        }

        /// <summary>
        /// rpEx is attached to the message and is also formatted into the resource text through its
        /// ToString, so the text shows the exception inline.
        /// </summary>
        public static void RelyingPartyNotFound(RelyingPartyNotFoundException rpEx)
        {
            tracer.WriteError("A Relying Party not found: {0}", rpEx);

            Logger.LogMessage(
                RelyingPartyNotFoundCode,
                AuthenticationCoreCategory,
                MessageType.Warning,
                rpEx,
                String.Format(Properties.Resources.RelyingPartyNotFoundFormat, rpEx));
        }

        /// <summary>
        /// No exception is involved here, so null is passed in its place and only the resource text
        /// describes the condition.
        /// </summary>
        public static void NoDeployedAndEnabledAuthenticationMethods()
        {
            tracer.WriteError("There are no authentication methods deployed and enabled");

            Logger.LogMessage(
                NoDeployedAndEnabledAuthenticationMethodsCode,
                AuthenticationCoreCategory,
                MessageType.Warning,
                null,
                Properties.Resources.NoDeployedAndEnabledAuthenticationMethods);
        }
    }
}
