using System;
using System.Globalization;
using Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics;
using Obrotro.DeliveryServices.Kerberos.Delegated.Server.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server.Diagnostics
{
    /// <summary>
    /// Encapsulates Logging operations for the KerberosAuthenticationLib
    /// </summary>
    [LoggingConstantsClass]
    [System.ComponentModel.Localizable(false)]
    public class KerberosLogger
    {
        /// <summary>
        /// Define the event log category for the Delegated Kerberos Auth Service.
        /// </summary>
        [LoggingCategory("Delegated Kerberos Authentication")]
        public static readonly short DelegatedKerberosCategory = 1501;
        /// <summary>
        /// Sends the outcome of an authentication attempt.
        /// Includes the name of the user for whom authentication was attempted.
        /// </summary>
        public static readonly short AuthenticationAttemptInformationCode = 1;
        /// <summary>
        /// Sent when a process within the Authentication Phase generated an unhandled exception.
        /// Includes the name of the user attempting to be authenticated.
        /// </summary>
        public static readonly short AuthenticationThrewExceptionErrorCode = 2;

        /// <summary>
        /// Output Authentication Attempt results to trace and event log
        /// </summary>
        public static void AuthenticationAttempt(string userIdentifier, string realmIdentifier, AuthenticationResult result)
        {
            // Null or empty identifiers become "<unknown>" so log entries never contain blank
            // fields.
            var userIdentifierString = string.IsNullOrEmpty(userIdentifier) ? "<unknown>" : userIdentifier;
            var realmIdentifierString = string.IsNullOrEmpty(realmIdentifier) ? "<unknown>" : realmIdentifier;
            // The Windows error code is only formatted for failures; on success the slot is empty
            // so the message does not show a meaningless code.
            var windowsError = result.IsSuccess() ? String.Empty : string.Format(Resources.WindowsErrorCodeFormat, result.WindowsErrorCode);

            // The trace prints the code in invariant decimal while the event log uses the resource
            // format, so the two outputs can show the same code differently.
            KerberosTracer.Tracer.WriteInformation("An authentication attempt was made for user: {0}  with realm context {1} resulting in: {2} {3}", 
                userIdentifierString, 
                realmIdentifierString, 
                result.AuthenticationStatus,
                result.IsSuccess() ? string.Empty : result.WindowsErrorCode.ToString(CultureInfo.InvariantCulture));

            // A null exception is passed because this is an outcome record, not an error.
            Logger.LogMessage(
                AuthenticationAttemptInformationCode, 
                DelegatedKerberosCategory, 
                MessageType.Information, 
                null, 
                string.Format(
                Resources.AuthenticationAttemptFormat, 
                userIdentifierString, 
                realmIdentifierString, 
                result.AuthenticationStatus,
                windowsError));
        }

        /// <summary>
        /// Output Authentication exception to trace and event log
        /// </summary>
        /// <param name="userIdentifier"></param>
        /// <param name="realmIdentifier"></param>
        /// <param name="exception"></param>
        public static void AuthenticationThrewException(string userIdentifier, string realmIdentifier, Exception exception)
        {
            var userIdentifierString = string.IsNullOrEmpty(userIdentifier) ? "<unknown>" : userIdentifier;
            var realmIdentifierString = string.IsNullOrEmpty(realmIdentifier) ? "<unknown>" : realmIdentifier;

            // The trace includes the full exception, while the event log message text carries only
            // user and realm and passes the exception separately.
            KerberosTracer.Tracer.WriteError("The following error occurred during authentication for user: {0} in realm: {1}\r\n{2}", userIdentifierString, realmIdentifierString, exception);

            Logger.LogMessage(
                AuthenticationThrewExceptionErrorCode,
                DelegatedKerberosCategory,
                MessageType.Error,
                exception,
                string.Format(
                Resources.AuthenticationThrewExceptionFormat,
                userIdentifierString,
                realmIdentifierString));
        }
    }
}
