/*
 * Reports claim-creation failures in two ways: a trace error line and a logged Error message with
 * code 1 in category 1600. An empty or null username is shown as "<unknown>" in the trace and as
 * the localized Unknown resource in the log message.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
using Properties = Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Properties;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Diagnostics
{
    [LoggingConstantsClassAttribute]
    [System.ComponentModel.Localizable(false)]
    public class DirectoryClaimLogger
    {
        [LoggingCategory("Delegated Directory Claim Factory")]
        public static readonly short
            DelegatedDirectoryClaimFactoryCategory
                = 1600;

        /// <summary>
        /// Paired with category 1600 in FactoryThrewException; together these identify this failure
        /// in the log.
        /// </summary>
        public static readonly short
            FactoryThrewExceptionErrorCode
                = 1;

        public static void FactoryThrewException(string username, System.Exception exception)
        {
            // The trace gets the whole exception through its {1} placeholder, in addition to the
            // username.
            DirectoryClaimTracer.Tracer.WriteError(
                "The following error occurred during creating a directory claim for user: {0}\r\n{1}",
                (string.IsNullOrEmpty(username) ? "<unknown>" : username), exception);

            // The log entry passes the exception separately; the message text comes from the
            // ClaimCreationExceptionFormat resource with the username in place of its first
            // placeholder.
            Logger.LogMessage(FactoryThrewExceptionErrorCode,
                              DelegatedDirectoryClaimFactoryCategory,
                              MessageType.Error,
                              exception,
                              string.Format(Properties.Resources.ClaimCreationExceptionFormat,
                                            (string.IsNullOrEmpty(username)
                                                 ? Properties.Resources.Unknown
                                                 : username)));
        }
    }
}
