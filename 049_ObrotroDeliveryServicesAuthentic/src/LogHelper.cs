/*
 * Each static method records one event twice: a line through the shared TraceHelper.Tracer and an
 * entry through Logger.LogMessage under category 1005 with that method's own short code. The trace
 * text is a fixed English format string written in the code, while the logged text comes from
 * Properties.Resources, usually formatted with the same arguments. Codes 1 to 9 go with error or
 * warning entries and code 100 with the single informational one. The code fields are read each
 * time a method runs, so their current values are what gets logged.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik
{
    using System;
    using System.Security.Authentication;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Security.Authentication;

    [LoggingConstantsClass]
    public class LogHelper
    {
        /// <summary>
        /// Category for logging GallaVik authentication messages
        /// </summary>
        [LoggingCategory("GallaVik Authentication")]
        public static readonly short GallaVikAuthenticationCategory = 1005;

        /// <summary>
        /// A failure with a callback response from the GallaVik
        /// </summary>
        public static short CallbackFailedCode = 1;

        /// <summary>
        /// Authentication failed 
        /// </summary>
        public static short AuthenticationFailedCode = 2;

        /// <summary>
        /// Failure with communication to GallaVik
        /// </summary>
        public static short CommunicationFailedCode = 3;

        /// <summary>
        /// General untrusted gateway warning
        /// </summary>
        public static short UntrustedGatewayWarningCode = 4;

        /// <summary>
        /// Used by LogGatewayNotFoundByAddress as a warning: the client sent gateway information,
        /// but no gateway matched its X-Forwarded-For or remote address.
        /// </summary>
        public static short GatewayNotFoundFromHeaderWarningCode = 5;

        /// <summary>
        /// Used by LogInvalidDomain, which logs it as an error.
        /// </summary>
        public static short InvalidDomainErrorCode = 6;

        /// <summary>
        /// Used by LogGeneralCredentialFailure for credential checks that failed with some other
        /// authentication status.
        /// </summary>
        public static short GeneralCredentialValidationErrorCode = 7;

        /// <summary>
        /// There are no members left in the cluster that can be communicated with
        /// </summary>
        public static short CallbackCommsErrorCode = 8;

        /// <summary>
        /// Used by LogPasswordlessSsoWithoutUpnWarning, the only warning besides the two gateway
        /// warnings.
        /// </summary>
        public static short PasswordlessSsoWithNonUpnWarningCode = 9;

        /// <summary>
        /// Set well apart from the 1 to 9 failure and warning codes, and the only code logged as
        /// informational.
        /// </summary>
        public static short AuthenticationSucceededInformationCode = 100;

        /// <summary>
        /// A failure occurred sending requests to the AG web service while authenticating a session
        /// </summary>
        /// <param name="ex">The exception that occurred</param>
        public static void AGWebServiceFailed(AGException ex)
        {
            TraceHelper.Tracer.WriteError("GallaVik web service returned an error, {0}", ex.Message);
            // The exception object itself is not passed on; only its Message text reaches the log
            // entry, so its stack trace is not recorded here.
            Logger.LogMessage(CallbackFailedCode, GallaVikAuthenticationCategory, MessageType.Error, null, ex.Message);
        }

        /// <summary>
        /// A failure occurred sending requests to the AG web service
        /// </summary>
        public static void AGWebServiceCommsFailed()
        {
            TraceHelper.Tracer.WriteError("Unable to contact any of GallaVik web services");
            // Takes no arguments, so the logged text is the resource string exactly as stored.
            Logger.LogMessage(CallbackCommsErrorCode, GallaVikAuthenticationCategory, MessageType.Error, null, Properties.Resources.AGNoCallbackServersAvailable);
        }

        /// <summary>
        /// A failure occurred communicating with the GallaVik
        /// </summary>
        /// <param name="ex">The exception that occurred</param>
        /// <param name="endpoint">The AG endpoint that failed</param>
        public static void AGFailed(AGCommunicationException ex, WebServiceEndpoint endpoint)
        {
            // The exception fills {2} as an object rather than its message, so the trace gets its
            // full string form; NextUsageTime shows until when the endpoint will be skipped.
            TraceHelper.Tracer.WriteError(
                "Error contacting AG Web Service at: {0} and will be ignored until {1}. The error was;\r\n{2}",
                endpoint.WebServiceUri,
                endpoint.NextUsageTime,
                ex);
            // The resource format only receives the URI and the next usage time; the exception
            // goes in the separate exception argument instead.
            Logger.LogMessage(
                CommunicationFailedCode,
                GallaVikAuthenticationCategory,
                MessageType.Error,
                ex,
                string.Format(Properties.Resources.AGECommuincationErrorFormat, endpoint.WebServiceUri, endpoint.NextUsageTime));
        }

        public static void AuthenticationFailed(Exception exception)
        {
            // Only the exception's message appears in the trace line.
            TraceHelper.Tracer.WriteError("GallaVik authentication failed, {0}", exception.Message);
            // The log text is a fixed resource string with no placeholders filled, and the whole
            // exception is attached beside it.
            Logger.LogMessage(AuthenticationFailedCode, GallaVikAuthenticationCategory, MessageType.Error, exception, Properties.Resources.AGEAuthenticationError);
        }

        public static void UntrustedGateway(string gateway)
        {
            TraceHelper.Tracer.WriteWarning("GallaVik: The gateway {0} is untrusted", gateway);
            // The gateway value is formatted into both the trace and the log text as the only
            // argument.
            Logger.LogMessage(
                UntrustedGatewayWarningCode,
                GallaVikAuthenticationCategory,
                MessageType.Warning,
                null,
                string.Format(Properties.Resources.UntrustedGatewayWarningFormat, gateway));
        }

        public static void LogGatewayNotFoundByAddress(string clientSuppliedHeader, string xForwardedFor, string remoteAddress)
        {
            TraceHelper.Tracer.WriteWarning(
                "GallaVik: The client has supplied gateway information: {0}, but a gateway was not found from; X-Forwarded-For: {1} Remote address: {2}",
                clientSuppliedHeader,
                xForwardedFor,
                remoteAddress);
            // The three values go to the resource format in the same order as to the trace: client
            // header, X-Forwarded-For, then remote address.
            Logger.LogMessage(
                GatewayNotFoundFromHeaderWarningCode,
                GallaVikAuthenticationCategory,
                MessageType.Warning,
                null,
                string.Format(Properties.Resources.GatewayNotFoundFromHeaderWarningFormat, clientSuppliedHeader, xForwardedFor, remoteAddress));
        }

        public static void LogInvalidDomain(string domain)
        {
            TraceHelper.Tracer.WriteError("GallaVik: The supplied domain: {0} was invalid", domain);
            Logger.LogMessage(
                InvalidDomainErrorCode,
                GallaVikAuthenticationCategory,
                MessageType.Error,
                null,
                string.Format(Properties.Resources.InvalidDomainFormat, domain));
        }

        public static void LogGeneralCredentialFailure(AuthenticationStatus authStatus, string username, string domain)
        {
            // The status is argument {0} but appears last in the text, after username {1} and
            // domain {2}.
            TraceHelper.Tracer.WriteError(
                "GallaVik: The credential validation failure: username: {1} domain: {2} resulted in status: {0}",
                authStatus,
                username,
                domain);
            // The resource format gets the same argument order as the trace: status, username,
            // domain.
            Logger.LogMessage(
                GeneralCredentialValidationErrorCode,
                GallaVikAuthenticationCategory,
                MessageType.Error,
                null,
                string.Format(Properties.Resources.GeneralCredentialValidationFailedFormat, authStatus, username, domain));
        }

        public static void LogPasswordlessSsoWithoutUpnWarning()
        {
            TraceHelper.Tracer.WriteWarning("Attempting to perform passowrd-less single sign-on with a username not in the upn format.");
            // Logged as a warning with no arguments, under code 9.
            Logger.LogMessage(
                PasswordlessSsoWithNonUpnWarningCode,
                GallaVikAuthenticationCategory,
                MessageType.Warning,
                null,
                Properties.Resources.PasswordlessSsoWithNonUpn);
        }
        
        public static void LogAuthenticationSucceeded(string username, string domain)
        {
            TraceHelper.Tracer.WriteInformation("Authentication succeeded for username: {0} domain: {1}", username, domain);
            // The only method here that uses MessageType.Informational; the username and domain
            // fill the resource format in that order.
            Logger.LogMessage(
                AuthenticationSucceededInformationCode,
                GallaVikAuthenticationCategory,
                MessageType.Informational,
                null,
                string.Format(Properties.Resources.AuthenticationSucceededFormat, username, domain));
        }
    }
}
