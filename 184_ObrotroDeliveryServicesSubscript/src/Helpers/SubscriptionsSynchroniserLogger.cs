using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    /// <summary>
    /// Subscriptions Synchroniser Logger
    /// </summary>
    [LoggingConstantsClass]
    public class SubscriptionsSynchroniserLogger
    {

        /// <summary>
        /// The category attribute and the numeric codes tie these messages to event-log entries, so
        /// changing a value changes which entry is written.
        /// </summary>
        [LoggingCategory("Subscriptions Store Synchronisation")]
        public const short StoreSynchronisationCategory = 2902;

        /// <summary>
        /// Codes are not in numeric order; each value is fixed per message and must stay unique
        /// within the category.
        /// </summary>
        const short ReplicationAuthorizationDisabledCode = 17;
        const short NoReplicationAuthorizerCode = 16;
        const short FailedToCreateReplicationChannelCode = 11;
        const short ReplicationOpenedCode = 12;
        const short FailedToOpenMeshCode = 15;
        const short ReplicationOnlineCode = 13;
        const short ReplicationOfflineCode = 14;
        const short ReplicationFaultedCode = 18;
        const short RemoteClusterUnavailableCode = 19;
        const short RemoteClusterErrorCode = 20;
        const short LocalDataSourceErrorCode = 21;
        const short SynchronisationStartingCode = 22;
        const short SynchronisationEndingCode = 23;

        /// <summary>
        /// Logs the synchronisation started message
        /// </summary>
        public static void SynchronisationStarted()
        {
            // Traced at warning level so start and end of a run show up even when verbose tracing
            // is off.
            SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Synchronisation with remote StoreFront subscription stores started.");

            Logger.LogMessage(SynchronisationStartingCode, StoreSynchronisationCategory, MessageType.Information, null, Properties.Resources.SynchronisationStarted);
        }

        /// <summary>
        /// Logs the synchronisation completed message.
        /// </summary>
        public static void SynchronisationCompleted()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Synchronisation with remote StoreFront subscription stores completed.");

            Logger.LogMessage(SynchronisationEndingCode, StoreSynchronisationCategory, MessageType.Information, null, Properties.Resources.SynchronisationComplete);
        }

        /// <summary>
        /// Should no longer be called but is left for backward compatibility with the admin console
        /// </summary>
        public static void ReplicationSecurityDisabled()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Security has been disabled for replicating the store synchronisation notification events.");

            // Still writes a warning entry if called, so existing callers keep their event-log
            // output.
            Logger.LogMessage(ReplicationAuthorizationDisabledCode, StoreSynchronisationCategory, MessageType.Warning, null, Properties.Resources.ReplicationSecurityDisabled);
        }

        /// <summary>
        /// Logs the No Replication Authorizer event to the event log as well as tracing to diagnostics
        /// </summary>
        public static void NoReplicationAuthorizer()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("There is no Replication authorization, refuse connection");

            Logger.LogMessage(NoReplicationAuthorizerCode, StoreSynchronisationCategory, MessageType.Error, null,  Properties.Resources.NoReplicationAuthorizer);
        }

        /// <summary>
        /// Logs the Failed To Create Replication Channel event to the event log as well as tracing to diagnostics
        /// </summary>
        /// <param name="ex"></param>
        public static void FailedToCreateReplicationChannel(Exception ex)
        {
            // The exception goes both to the trace and to the event-log call, which gets it as a
            // separate argument.
            SubscriptionsSynchroniserTracer.Tracer.WriteError("Failed to create replication channel: {0}", ex);

            Logger.LogMessage(FailedToCreateReplicationChannelCode, StoreSynchronisationCategory, MessageType.Error, ex, Properties.Resources.FailedToCreateReplicationChannel);
        }

        /// <summary>
        /// Logs the Replication Opened event to the event log as well as tracing to diagnostics
        /// </summary>
        public static void ReplicationOpened(Uri address)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(string.Format("Replication node opened at: {0}", address));

            // The address is formatted into the localized resource, which must contain a {0}
            // placeholder.
            Logger.LogMessage(ReplicationOpenedCode, StoreSynchronisationCategory, MessageType.Success, null, string.Format(Properties.Resources.ReplicationOpenedFormat, address));
        }

        /// <summary>
        /// Logs the Failed To Open Mesh event to the event log as well as tracing to diagnostics
        /// </summary>
        public static void FailedToOpenMesh(Exception ex)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(string.Format("Failed to open replication mesh: {0}", ex));

            Logger.LogMessage(FailedToOpenMeshCode, StoreSynchronisationCategory, MessageType.Error, ex, Properties.Resources.FailedToOpenMesh);
        }

        /// <summary>
        /// Logs the Replication Online event to the event log as well as tracing to diagnostics
        /// </summary>
        public static void ReplicationOnline()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("Replication node is On-line");

            Logger.LogMessage(ReplicationOnlineCode, StoreSynchronisationCategory, MessageType.Success, null, Properties.Resources.ReplicationOnline);
        }

        /// <summary>
        /// Logs the Replication Offline event to the event log as well as tracing to diagnostics
        /// </summary>
        public static void ReplicationOffline()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Replication node is Off-line");

            Logger.LogMessage(ReplicationOfflineCode, StoreSynchronisationCategory, MessageType.Warning, null, Properties.Resources.ReplicationOffline);
        }

        /// <summary>
        /// Logs the Replication Faulted event to the event log as well as tracing to diagnostics
        /// </summary>
        public static void ReplicationFaulted()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteError("Replication node has faulted, RESTART");

            Logger.LogMessage(ReplicationFaultedCode, StoreSynchronisationCategory, MessageType.Error, null, Properties.Resources.ReplicationFaulted);
        }

        /// <summary>
        /// Logs the a Remote Cluster Unavailable error to the event log as well as tracing to diagnostics
        /// </summary>
        /// <param name="server">Server Name.</param>
        /// <param name="store">Store Name.</param>
        /// <param name="ex">Exception.</param>
        public static void RemoteClusterUnavailable(string server, string store, Exception ex)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Synchronisation with '{0}', store '{1}' failed. The remote service was unavailable. {2}", server, store, ex);

            // The exception is passed only inside the formatted text, not as the exception
            // argument, so the resource needs {0} to {2} placeholders.
            Logger.LogMessage(RemoteClusterUnavailableCode, StoreSynchronisationCategory, MessageType.Warning, null, string.Format(Properties.Resources.RemoteClusterUnavailable, server, store, ex));
        }

        /// <summary>
        /// Logs the a Remote Cluster error to the event log as well as tracing to diagnostics
        /// </summary>
        /// <param name="server">Server Name.</param>
        /// <param name="store">Store Name.</param>
        /// <param name="ex">Exceptaion.</param>
        public static void RemoteClusterError(string server, string store, Exception ex)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteError("Synchronisation with '{0}', store '{1}' failed. The remote service was unavailable. {2}", server, store, ex);

            // Uses the same resource text as the unavailable case but logs it as an error under
            // its own code.
            Logger.LogMessage(RemoteClusterErrorCode, StoreSynchronisationCategory, MessageType.Error, null, string.Format(Properties.Resources.RemoteClusterUnavailable, server, store, ex));
        }

        /// <summary>
        /// Logs the a Local Data Store error to the event log as well as tracing to diagnostics
        /// </summary>
        /// <param name="store">Store Name.</param>
        /// <param name="ex">Exception.</param>
        public static void LocalDataStoreError(string store, Exception ex)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteError("Synchronisation of the store '{0}' failed. There was an error updating the local datasource. {1}", store, ex);

            // The resource must take the store as {0} and the exception as {1}.
            Logger.LogMessage(LocalDataSourceErrorCode, StoreSynchronisationCategory, MessageType.Error, null, string.Format(Properties.Resources.LocalDataSourceError, store, ex));
        }
    }
}
