#region File Creation Information

//
// Filename: ServiceLogger.cs
// Description: Utility methods for trace logging purposes.
//

#endregion

using System;
using Obrotro.DeliveryServices.Helpers.Properties;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Attributes;

namespace Obrotro.DeliveryServices.Helpers
{
    /// <summary>
    /// Wraps each service lifecycle event in one static method that calls Logger.LogMessage with a
    /// fixed event code, the shared category and a resource text.
    /// </summary>
    [LoggingConstantsClass]
    public class ServiceLogger
    {
        /// <summary>
        /// Every message written by this class uses this category value, and the attribute ties it
        /// to its category name.
        /// </summary>
        [LoggingCategory("Windows Service Helpers")]
        public static readonly short ServiceHelpersCategory = 2101;

        /// <summary>
        /// Codes 1 to 7 are each used by exactly one method below, so a logged entry can be traced
        /// back to a single event; new codes should stay distinct.
        /// </summary>
        private const short InitializingServiceCode = 1;
        private const short ServiceOpenedCode = 2;
        private const short ServiceTerminatingCode = 3;
        private const short TerminateTimeoutCode = 4;
        private const short TerminateExceptionCode = 5;
        private const short ServiceClosingCode = 6;
        private const short ServiceFaultedCode = 7;

        /// <summary>
        /// The URI is placed into the resource format string; string.Format writes a null URI as
        /// empty text rather than throwing.
        /// </summary>
        public static void InitializeService(Uri serviceUri)
        {
            Logger.LogMessage(
                InitializingServiceCode,
                ServiceHelpersCategory,
                MessageType.Information,
                null,
                string.Format(Resources.InitializingServiceFormat, serviceUri));
        }

        public static void ServiceOpened(Uri serviceUri)
        {

            Logger.LogMessage(
                ServiceOpenedCode,
                ServiceHelpersCategory,
                MessageType.Information,
                null,
                string.Format(Resources.ServiceOpenedFormat, serviceUri));
        }

        /// <summary>
        /// Unlike the open and initialize messages, the closing and terminating texts take no
        /// arguments and are logged as stored.
        /// </summary>
        public static void ServiceClosing()
        {
            Logger.LogMessage(
                ServiceClosingCode,
                ServiceHelpersCategory,
                MessageType.Information,
                null,
                Resources.ServiceClosing);
        }

        public static void ServiceTerminating()
        {
            Logger.LogMessage(
                ServiceTerminatingCode,
                ServiceHelpersCategory,
                MessageType.Information,
                null,
                Resources.TerminatingService);
        }

        /// <summary>
        /// A close timeout is logged as a warning, not an error, since the host is aborted rather
        /// than left open.
        /// </summary>
        public static void TerminationTimeout()
        {
            Logger.LogMessage(
                TerminateTimeoutCode,
                ServiceHelpersCategory,
                MessageType.Warning,
                null,
                Resources.TerminateTimeout);
        }

        /// <summary>
        /// The only method here that passes an exception to the logger; every other call passes
        /// null.
        /// </summary>
        public static void TerminationError(Exception exception)
        {
            Logger.LogMessage(
                TerminateExceptionCode,
                ServiceHelpersCategory,
                MessageType.Error,
                exception,
                Resources.TerminateException);
        }

        /// <summary>
        /// Logged at error level with no exception.
        /// </summary>
        public static void ServiceFaulted()
        {
            Logger.LogMessage(
                ServiceFaultedCode,
                ServiceHelpersCategory,
                MessageType.Error,
                null,
                Resources.ServiceFaulted);
        }
    }
}
