/*
 * Writes this assembly's error and warning events to the shared Logger, each under a fixed event
 * code within category 2503. Every method except the SID-lookup warning gets its text from
 * PnaResourcesLocaliser. The error methods pass that text on with error severity and, where given,
 * the causing exception.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    using System;

    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.PnaProtocol.Resources.Properties;

    using PNAgentProtocol;
    using MachineControlProtocol;
    using NFuseProtocol;

    /// <summary>
    /// Logs messages for the PnaProtocol.Resources assembly.
    /// </summary>
    [LoggingConstantsClass]
    internal class PnaResourcesLogger
    {
        /// <summary>
        /// Category number shared by every event logged here, paired with the category name in the
        /// attribute.
        /// </summary>
        [LoggingCategory("Pna Protocol Resources Support")]
        public static readonly short PnaProtocolResourcesCategory = 2503;

        /// <summary>
        /// Event codes within the category; the values 1 to 5 are each held by one constant.
        /// </summary>
        public static readonly short XmlMarshallingFailureCode = 1;

        public static readonly short XmlMarshallingTypeErrorCode = 2; 
        
        public static readonly short XmlMarshallingErrorCode = 3;

        public static readonly short EnumerateErrorCode = 4;

        public static readonly short EmptyLocalSidLookupWarningCode = 5;

        /// <summary>
        /// Logs a XmlMarshallingFailure message.
        /// </summary>
        internal static void XmlMarshallingFailure(Type marshallerType, string body)
        {
            // The localiser truncates the body to 512 characters before it reaches the log.
            string message = PnaResourcesLocaliser.GetXmlMarshallingFailureMessage(marshallerType, body);

            Logger.LogMessage(
                XmlMarshallingFailureCode,
                PnaProtocolResourcesCategory,
                MessageType.Error,
                null,
                message);
        }

        internal static void XmlMarshallingTypeError(Type expected, Type actual)
        {
            string message = PnaResourcesLocaliser.GetXmlMarshallingTypeErrorMessage(expected, actual);

            Logger.LogMessage(
                XmlMarshallingTypeErrorCode,
                PnaProtocolResourcesCategory,
                MessageType.Error,
                null,
                message);
        }

        /// <summary>
        /// The message text is fixed, so the details travel only in the attached exception.
        /// </summary>
        internal static void XmlMarshallingError(Exception ex)
        {
            string message = PnaResourcesLocaliser.GetXmlMarshallingError();

            Logger.LogMessage(
                XmlMarshallingErrorCode,
                PnaProtocolResourcesCategory,
                MessageType.Error,
                ex,
                message);
        }

        internal static void EnumerateError(Exception ex, TRequestAppData reqData)
        {
            // No username is passed, so the name from the request credentials is used.
            string message = PnaResourcesLocaliser.GetEnumerateErrorMessage(reqData);

            Logger.LogMessage(
                EnumerateErrorCode,
                PnaProtocolResourcesCategory,
                MessageType.Error,
                ex,
                message);
        }

        internal static void LaunchError(Exception ex, TPNAgentResourceRequest reqData)
        {
            string message = PnaResourcesLocaliser.GetLaunchErrorMessage(reqData);

            // Shares code 4 with enumerate, desktop-control and session-reconnect errors, so only
            // the message text tells these four apart.
            Logger.LogMessage(
                EnumerateErrorCode,
                PnaProtocolResourcesCategory,
                MessageType.Error,
                ex,
                message);
        }

        internal static void DesktopControlError(Exception ex, TRequestPowerOffMachine reqData)
        {
            // Message carries the machine name and the user name from the request credentials.
            string message = PnaResourcesLocaliser.GetDesktopControlErrorMessage(reqData);

            Logger.LogMessage(
                EnumerateErrorCode,
                PnaProtocolResourcesCategory,
                MessageType.Error,
                ex,
                message);
        }

        internal static void SessionReconnectError(Exception ex, TRequestReconnectSessionData reqData)
        {
            string message = PnaResourcesLocaliser.GetSessionReconnectErrorMessage(reqData);

            Logger.LogMessage(
                EnumerateErrorCode,
                PnaProtocolResourcesCategory,
                MessageType.Error,
                ex,
                message);
        }


        /// <summary>
        /// Formats the resource string directly rather than through the localiser, with warning
        /// severity and no exception attached.
        /// </summary>
        internal static void LocalSidLookupEmptyWarning(string user)
        {
            Logger.LogMessage(
                EmptyLocalSidLookupWarningCode,
                PnaProtocolResourcesCategory,
                MessageType.Warning,
                null,
                String.Format(Resources.LocalLookupReturnedNoSids, user));
        }
    }
}
