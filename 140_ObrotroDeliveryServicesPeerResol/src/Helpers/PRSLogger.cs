/*
 * Reports peer resolver service events such as opening, closing, termination, faults, write-lock
 * timeouts and failed synchronisation. Each method writes the event twice: once as a hard-coded
 * English line to the shared tracer from PRSTracer, and once to Logger with that event's own code
 * from the private constants and one shared category. The logged text comes from resource strings,
 * and some of it is formatted with the method's argument. The class holds no state, so the methods
 * can be called in any order.
 */
using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.PeerResolutionService.Properties;

namespace Obrotro.DeliveryServices.PeerResolutionService.Helpers
{
    [LoggingConstantsClassAttribute]
    public class PRSLogger
    {
        /// <summary>
        /// Every LogMessage call below passes this category, so events are told apart within it
        /// only by the codes that follow.
        /// </summary>
        [LoggingCategoryAttribute("Peer Resolver Service")]
        public const short PeerResolverRegistrationManagerCategory = 2701;

        /// <summary>
        /// Codes 1 to 10 are each used by exactly one method, so changing a value changes the id
        /// recorded for that event only.
        /// </summary>
        private const short ResolverServiceOpenedCode = 1;
        private const short ReplicationServiceOpenedCode= 2;
        private const short ServiceTerminatingCode = 3;
        private const short TerminateTimeoutCode = 4;
        private const short TerminateExceptionCode = 5;
        private const short ServiceClosingCode = 6;
        private const short ServiceFaultedCode = 7;
        private const short TimeoutAquiringWriteLockCode = 8;
        private const short NoReplicationEndpointFactoryCode = 9;
        private const short SynchroniseFailedCode = 10;

        /// <summary>
        /// MeshEntry calls this when Add or Remove on its Services dictionary throws
        /// TimeoutException; this method only records the event, and the caller rethrows.
        /// </summary>
        public static void TimeoutAquiringWriteLock(Exception ex)
        {
            PRSTracer.Tracer.WriteWarning("A timeout occured waiting for a write-lock.");

            Logger.LogMessage(
                TimeoutAquiringWriteLockCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Warning,
                ex,
                Resources.TimeoutAcquiringWriteLock);
        }

        public static void ResolverServiceOpened(Uri address)
        {
            // The tracer receives the address as a format argument, while the log text is
            // formatted here, with the address as argument 0 of the resource format.
            PRSTracer.Tracer.WriteInformation("The WCF Peer Resolver Service opened at: {0}.", address);

            Logger.LogMessage(
                ResolverServiceOpenedCode,
                PeerResolverRegistrationManagerCategory, 
                MessageType.Information, 
                null,
                String.Format(Resources.ResolverServiceOpenedFormat, address));
        }

        public static void ReplicationServiceOpened(Uri address)
        {
            PRSTracer.Tracer.WriteInformation("The WCF Replication Service opened at: {0}.", address);

            Logger.LogMessage(
                ReplicationServiceOpenedCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Information,
                null,
                String.Format(Resources.ReplicationServiceOpenedFormat, address));
        }

        public static void ServiceClosing()
        {
            PRSTracer.Tracer.WriteInformation("The WCF service is closing.");

            Logger.LogMessage(
                ServiceClosingCode,
                PeerResolverRegistrationManagerCategory, 
                MessageType.Information, 
                null, 
                Resources.ServiceClosing);
        }

        public static void ServiceTerminating()
        {
            PRSTracer.Tracer.WriteInformation("Terminating the WCF service.");

            Logger.LogMessage(
                ServiceTerminatingCode,
                PeerResolverRegistrationManagerCategory, 
                MessageType.Information, 
                null, 
                Resources.TerminatingService);
        }

        /// <summary>
        /// The exception appears only in the trace text; the log entry is given null in place of
        /// the exception.
        /// </summary>
        public static void TerminationTimeout(Exception exception)
        {
            PRSTracer.Tracer.WriteWarning("Timeout during WCF Service termination: {0}", exception);
            
            Logger.LogMessage(
                TerminateTimeoutCode,
                PeerResolverRegistrationManagerCategory, 
                MessageType.Warning, 
                null,
                Resources.TerminateTimeout);
        }

        /// <summary>
        /// Unlike TerminationTimeout, the exception goes to both the trace and the log entry.
        /// </summary>
        public static void TerminationError(Exception exception)
        {
            PRSTracer.Tracer.WriteError("The following error occurred whilst terminating the WCF service: {0}", exception);

            Logger.LogMessage(
                TerminateExceptionCode,
                PeerResolverRegistrationManagerCategory, 
                MessageType.Error, 
                exception,
                Resources.TerminateException);
        }

        public static void ServiceFaulted()
        {
            PRSTracer.Tracer.WriteError("The WCF service faulted");

            Logger.LogMessage(
                ServiceFaultedCode,
                PeerResolverRegistrationManagerCategory, 
                MessageType.Error, 
                null,
                Resources.ServiceFaulted);
        }

        public static void NoReplicationEndpointFactory()
        {
            // This event is traced at error level but logged with MessageType.Warning.
            PRSTracer.Tracer.WriteError("No Replication Endpoint factory was found, replication will NOT occur.");

            Logger.LogMessage(
                NoReplicationEndpointFactoryCode,
                PeerResolverRegistrationManagerCategory, 
                MessageType.Warning, 
                null, 
                Resources.NoReplicationEndpointFactory);
        }

        public static void SynchroniseFailed(Exception ex)
        {
            // The whole trace text is built here, so the exception's ToString output is part of
            // the message; the log entry embeds the exception only through the resource format's
            // argument 0 and passes null as its exception.
            PRSTracer.Tracer.WriteError(String.Format("Synchronise FAILED: {0}", ex));

            Logger.LogMessage(
                SynchroniseFailedCode,
                PeerResolverRegistrationManagerCategory, 
                MessageType.Error, 
                null,
                String.Format(Resources.SynchroniseFailureFormat, ex));
        }
    }
}
