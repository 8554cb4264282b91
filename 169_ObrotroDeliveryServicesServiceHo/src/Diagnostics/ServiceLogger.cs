/*
 * Reports service-hosting events two ways. Each method writes a line to the ServiceHosting tracer
 * from TraceHelper. It then writes an entry through Logger.LogMessage, which carries a short event
 * code, the 5000 category, a message type, an optional exception and a resource message.
 * HostingWindowsService and ServiceHostingController call these static methods when startup
 * throws, when hosts open, close or fault, and when stopping or closing them fails. Beyond its
 * constants, the class keeps no state.
 */
using System;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Properties;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics
{
    [LoggingConstantsClass]
    // ReSharper disable InconsistentNaming
    public class ServiceLogger
    {
        /// <summary>
        /// Event codes passed as the first argument of Logger.LogMessage; each method below picks
        /// one of them.
        /// </summary>
        private const short ServiceErrorCode = 1;
        private const short TerminationTimeoutCode = 2;
        private const short TerminationExceptionCode = 3;
        private const short ServiceOpenedCode = 2;
        private const short ServiceClosingCode = 5;
        private const short ServiceFaultedCode = 6;
        private const short ErrorClosingServiceCode = 7;

        // ReSharper disable once InconsistentNaming
        [LoggingCategory("Service Hosting")]
        public static readonly short ServiceHostingServiceCategory = 5000;

        /// <summary>
        /// Used when startup in OnStart throws. The exception goes to both outputs, but the logged
        /// text is the ServiceError resource, not the exception message.
        /// </summary>
        public static void ServiceError(Exception ex)
        {
            TraceHelper.Tracer.WriteError("Exception thrown by Service Hosting: {0}", ex);
            Logger.LogMessage(
                ServiceErrorCode,
                ServiceHostingServiceCategory,
                MessageType.Error,
                ex,
                WindowsServiceHost.Properties.Resources.ServiceError);
        }

        /// <summary>
        /// Used by StopHostedService when Close runs past its timeout, just before the host is
        /// aborted.
        /// </summary>
        public static void TerminationTimeout(Exception ex)
        {
            TraceHelper.Tracer.WriteError("Service timed out during termination. Error was: {0}", ex);
            Logger.LogMessage(
                TerminationTimeoutCode,
                ServiceHostingServiceCategory,
                MessageType.Error,
                ex,
                WindowsServiceHost.Properties.Resources.TerminateTimeout);
        }

        /// <summary>
        /// Used when closing a host throws anything other than a timeout; the caller rethrows after
        /// this returns.
        /// </summary>
        public static void TerminationError(Exception ex)
        {
            TraceHelper.Tracer.WriteError("Exception thrown by Service Hosting during termination: {0}", ex);
            Logger.LogMessage(
                TerminationExceptionCode,
                ServiceHostingServiceCategory,
                MessageType.Error,
                ex,
                WindowsServiceHost.Properties.Resources.TerminateException);
        }

        /// <summary>
        /// The endpoint URI is formatted into the ServiceOpenedFormat resource. No exception is
        /// attached, so null is passed.
        /// </summary>
        public static void ServiceOpened(Uri endpointUri)
        {
            TraceHelper.Tracer.WriteInformation("Hosted service opened endpoint at: {0}", endpointUri);
            Logger.LogMessage(
                ServiceOpenedCode,
                ServiceHostingServiceCategory,
                MessageType.Information,
                null,
                string.Format(WindowsServiceHost.Properties.Resources.ServiceOpenedFormat, endpointUri));
        }

        /// <summary>
        /// Wired to each ServiceHost's Closing event, so it runs once per host that begins closing.
        /// </summary>
        public static void ServiceClosing()
        {
            TraceHelper.Tracer.WriteInformation("Hosted service is closing");
            Logger.LogMessage(
                ServiceClosingCode,
                ServiceHostingServiceCategory,
                MessageType.Information,
                null,
                WindowsServiceHost.Properties.Resources.ClosingService);
        }

        /// <summary>
        /// Wired to each ServiceHost's Faulted event; the log entry is an Error while the trace
        /// line is informational.
        /// </summary>
        public static void ServiceFaulted()
        {
            TraceHelper.Tracer.WriteInformation("A hosted service faulted");
            Logger.LogMessage(
                ServiceFaultedCode,
                ServiceHostingServiceCategory,
                MessageType.Error,
                null,
                WindowsServiceHost.Properties.Resources.ServiceFaulted);
        }

        /// <summary>
        /// Used when a control's OnStopping throws. Stopping then continues with the remaining
        /// controls and hosts.
        /// </summary>
        public static void ServiceFailingDuringStop(IWcfServiceControl serviceControl, Exception ex)
        {
            // A null control is logged as "<unknown>" so the message can still be formatted.
            var serviceName = serviceControl == null ? "<unknown>" : serviceControl.Settings.Name;
            TraceHelper.Tracer.WriteError("Error stopping service: {0} was {1}", serviceName, ex);
            Logger.LogMessage(
                ServiceFaultedCode,
                ServiceHostingServiceCategory,
                MessageType.Error,
                ex,
                string.Format(WindowsServiceHost.Properties.Resources.ClosingServiceErrorFormat, serviceName));
        }
    }
}
