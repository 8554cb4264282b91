/*
 * Turns each Configuration Replication event into two records: a trace line written through the
 * shared tracer from ConfigurationReplicationTracer, and an event-log entry sent through
 * Logger.LogMessage with an event code, the category code below, a level, an optional exception
 * and a message from the Resources table. Every helper is static and reads only the constants
 * declared here, so callers need no setup beyond the tracer's static initialisation. Most failure
 * helpers hand the caught exception to LogMessage. The progress helpers format their resource
 * message with the server name or address they are given.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    using Obrotro.DeliveryServices.ConfigurationReplication;
    using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Event codes for this service, all logged under the ConfigurationReplication category.
    /// </summary>
    [LoggingConstantsClassAttribute]
    public class ConfigurationReplicationLogger
    {
        /// <summary>
        /// Category code passed as the second argument of every LogMessage call in this class, so
        /// all entries file under one category. The attribute gives the category its display name.
        /// 0xaf1 is 2801 in decimal.
        /// </summary>
        [LoggingCategoryAttribute("Configuration Replication")]
        public const short ConfigurationReplication = 0xaf1;
        /// <summary>
        /// Event codes mix hex and decimal literals, so convert before comparing or adding one. For
        /// example, 0x12 is 18 and 0x13 is 19, which places EndUpdateConfigurationCode just below
        /// BeginUpdateConfigurationCode (20) and RetrieveServiceStatusCode just below that.
        /// </summary>
        public const short AllServerUpdate = 0x1f;
        public const short BeginUpdateConfigurationCode = 20;
        public const short DeliveryServicesUnavailableCode = 11;
        public const short EndUpdateConfigurationCode = 0x13;
        public const short NotfiyRemoteStartError = 0x1a;
        public const short NotificationTimeoutCode = 0x1f;
        public const short NotifyConfigurationUpdateCode = 12;
        public const short NotifyRemoteFinishError = 0x1b;
        public const short NotifyRemoteProgressError = 30;
        public const short RefreshClusterMemberCacheCode = 0x15;
        public const short RemoteSyncFinish = 0x1d;
        public const short RemoteSyncStart = 0x1c;
        /// <summary>
        /// 0x18 and 0x19 are 24 and 25, bracketing one replication run as logged by
        /// ConfigurationReplicationStart and ConfigurationReplicationEnd.
        /// </summary>
        public const short ReplicationStartCode = 0x18;
        public const short ReplicationStopCode = 0x19;
        public const short RetrieveDeliveryServicesCertsCode = 13;
        public const short RetrieveDirectoryAdhocFileFileCode = 7;
        public const short RetrieveFeatureConfigurationCode = 10;
        public const short RetrieveFeatureInstanceFileCode = 0x11;
        public const short RetrieveFrameworkLevelPropertiesCode = 0x10;
        public const short RetrieveInstalledFeatureClassesCode = 8;
        public const short RetrieveInstantiatedFeatureClassesCode = 9;
        public const short RetrieveServiceStatusCode = 0x12;
        public const short ServiceClosingCode = 5;
        /// <summary>
        /// 0x16 and 0x17 are 22 and 23, used in this class only by the Windows service control
        /// failure helpers.
        /// </summary>
        public const short ServiceControlStartCode = 0x16;
        public const short ServiceControlStopCode = 0x17;
        public const short ServiceFaultedCode = 6;
        /// <summary>
        /// Codes 1 to 6 cover the WCF host: opened, terminating, termination timeout, termination
        /// error, closing and faulted.
        /// </summary>
        public const short ServiceOpenedCode = 1;
        public const short ServiceTerminatingCode = 2;
        public const short StartUpdateAllServersCode = 14;
        public const short StartUpdateCode = 15;
        public const short TerminateExceptionCode = 4;
        public const short TerminateTimeoutCode = 3;

        /// <summary>
        /// Traces a fixed text without the exception, then logs an Error entry under
        /// AllServerUpdate (0x1f, 31) that carries ex, so the event entry holds the details.
        /// </summary>
        public static void AllServerUpdateFailure(Exception ex)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("An all server update failed", new object[0]);
            Logger.LogMessage(AllServerUpdate, ConfigurationReplication, MessageType.Error, ex, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.AllServerUpdateExceptionOccured);
        }

        /// <summary>
        /// Closes a replication run begun by ConfigurationReplicationStart. serverName goes into
        /// the trace arguments and is formatted into the resource message; the entry is Information
        /// and carries no exception.
        /// </summary>
        internal static void ConfigurationReplicationEnd(string serverName)
        {
            ConfigurationReplicationTracer.Tracer.WriteInformation("Completed the configuration replication after notification from: {0}", new object[] { serverName });
            // A null serverName is formatted as an empty string rather than throwing, because
            // string.Format treats a null argument that way.
            Logger.LogMessage(ReplicationStopCode, ConfigurationReplication, MessageType.Information, null, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ConfigurationReplicationEnd, serverName));
        }

        /// <summary>
        /// Opens a replication run triggered by a notification from serverName, logged as
        /// Information under ReplicationStartCode (24).
        /// </summary>
        internal static void ConfigurationReplicationStart(string serverName)
        {
            ConfigurationReplicationTracer.Tracer.WriteInformation("Starting the configuration replication after notification from: {0}", new object[] { serverName });
            Logger.LogMessage(ReplicationStartCode, ConfigurationReplication, MessageType.Information, null, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ConfigurationReplicationStart, serverName));
        }

        /// <summary>
        /// Logs at Error level the exception that stopped the end-update step.
        /// </summary>
        internal static void ConfigurationUpdateEndFailure(Exception exception)
        {
            // The exception goes twice: once as the trace argument and once, separately, as the
            // fourth argument of LogMessage, logged under code 0x13 (19).
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to execute the end update configuration process: {0}", new object[] { exception });
            Logger.LogMessage(EndUpdateConfigurationCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ServiceEndConfigurationUpdateFailure);
        }

        /// <summary>
        /// Error counterpart of the begin-update step, logged under BeginUpdateConfigurationCode.
        /// </summary>
        internal static void ConfigurationUpdateStartFailure(Exception exception)
        {
            // Code 20 is written in decimal, unlike its end-step partner 0x13 (19), although the
            // two helpers are otherwise built the same way.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to execute the begin update configuration process: {0}", new object[] { exception });
            Logger.LogMessage(BeginUpdateConfigurationCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ServiceBeginConfigurationUpdateFailure);
        }

        public static void DeliveryServicesUnavailable(Exception exception)
        {
            // Error entry under code 11 for a failed lookup of the Delivery Services installation,
            // with the exception attached.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to find Delivery Services installation: {0}", new object[] { exception });
            Logger.LogMessage(DeliveryServicesUnavailableCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.DSUnavailable);
        }

        public static void NotifyConfigurationUpdate(Exception exception)
        {
            // Error entry under code 12, raised when receipt of an update notification fails.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to be notified of a configuration update: {0}", new object[] { exception });
            Logger.LogMessage(NotifyConfigurationUpdateCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ConfigurationUpdateFailure);
        }

        internal static void RefreshClusterMemberCache(Exception ex)
        {
            // Code 0x15 is 21.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to refresh the cluster member cache: {0}", new object[] { ex });
            Logger.LogMessage(RefreshClusterMemberCacheCode, ConfigurationReplication, MessageType.Error, ex, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.RefreshClusterMemberFailure);
        }

        internal static void RemoteSyncEnded(string serverName)
        {
            // Together with RemoteSyncStarted, brackets one push to serverName. The codes are 0x1c
            // (28) at the start and 0x1d (29) at the end, both at Information level.
            ConfigurationReplicationTracer.Tracer.WriteInformation("Finished Synchronising to: {0}", new object[] { serverName });
            Logger.LogMessage(RemoteSyncFinish, ConfigurationReplication, MessageType.Information, null, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.RemoteSyncEnd, serverName));
        }

        internal static void RemoteSyncStarted(string serverName)
        {
            // serverName is formatted into the RemoteSyncStart resource; a null name becomes an
            // empty string.
            ConfigurationReplicationTracer.Tracer.WriteInformation("Started Synchronising to: {0}", new object[] { serverName });
            Logger.LogMessage(RemoteSyncStart, ConfigurationReplication, MessageType.Information, null, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.RemoteSyncStart, serverName));
        }

        internal static void RetreiveAdhocDirectoryFile(Exception exception)
        {
            // Code 7, the lowest of the retrieval failure codes, which run from 7 to 10 and from
            // 13 to 18.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to get the adhoc file: {0}", new object[] { exception });
            Logger.LogMessage(RetrieveDirectoryAdhocFileFileCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.AdhocDirectoryReplicationFileFailure);
        }

        internal static void RetreiveFeatureInstanceFile(Exception exception)
        {
            // Code 0x11 is 17.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to get the feature instance file: {0}", new object[] { exception });
            Logger.LogMessage(RetrieveFeatureInstanceFileCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.FeatureInstanceFileFailure);
        }

        internal static void RetreiveFrameworkLevelProperties(Exception exception)
        {
            // Code 0x10 is 16.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to aquire the Framework properties: {0}", new object[] { exception });
            Logger.LogMessage(RetrieveFrameworkLevelPropertiesCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.FrameworkPropertiesFailure);
        }

        internal static void RetreiveServiceStatus(Exception exception)
        {
            // Code 0x12 is 18.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to get the feature instance file: {0}", new object[] { exception });
            Logger.LogMessage(RetrieveServiceStatusCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ServiceStatusFailure);
        }

        public static void RetreiveStoreCertificates(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteWarning("Failed to aquire the Delivery Services certificates: {0}", new object[] { exception });
            // Code 13, logged at Error level with the exception attached.
            Logger.LogMessage(RetrieveDeliveryServicesCertsCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.CertificatesFailure);
        }

        public static void RetrieveFeatureConfiguration(Exception exception)
        {
            // Code 10.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to aquire the Feature configuration file: {0}", new object[] { exception });
            Logger.LogMessage(RetrieveFeatureConfigurationCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ConfigurationFileFailure);
        }

        public static void RetrieveInstalledFeatureClasses(Exception exception)
        {
            // Codes 8 and 9 separate installed feature classes from instantiated ones, so each
            // failure can be told apart in the event log.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to resolve installed Features: {0}", new object[] { exception });
            Logger.LogMessage(RetrieveInstalledFeatureClassesCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.FeaturesInstalledFailure);
        }

        public static void RetrieveInstantiatedFeatureClasses(Exception exception)
        {
            // Code 9.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to resolve Feature instances: {0}", new object[] { exception });
            Logger.LogMessage(RetrieveInstantiatedFeatureClassesCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.FeaturesInstantiatedFailure);
        }

        public static void ServiceClosing()
        {
            // Takes no arguments, so the trace array is empty and the entry carries only the fixed
            // resource text under code 5.
            ConfigurationReplicationTracer.Tracer.WriteInformation("The WCF service is closing.", new object[0]);
            Logger.LogMessage(ServiceClosingCode, ConfigurationReplication, MessageType.Information, null, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ServiceClosing);
        }

        internal static void ServiceControlStartFailure(Exception ex, string serviceName)
        {
            // serviceName is the first trace argument and the exception the second. Only
            // serviceName is formatted into the resource message, while the exception goes to
            // LogMessage on its own.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to start the Windows service feature: {0}, {1}", new object[] { serviceName, ex });
            Logger.LogMessage(ServiceControlStartCode, ConfigurationReplication, MessageType.Error, ex, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ServiceControlStartFailure, serviceName));
        }

        internal static void ServiceControlStopFailure(Exception ex, string serviceName)
        {
            // Same shape as ServiceControlStartFailure, with the stop code 0x17 (23) and its own
            // resource text.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to stop the Windows service feature: {0}, {1}", new object[] { serviceName, ex });
            Logger.LogMessage(ServiceControlStopCode, ConfigurationReplication, MessageType.Error, ex, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ServiceControlStopFailure, serviceName));
        }

        public static void ServiceFaulted()
        {
            // Has no exception parameter, so LogMessage receives null and the Error entry under
            // code 6 holds only the resource text.
            ConfigurationReplicationTracer.Tracer.WriteError("The WCF service faulted", new object[0]);
            Logger.LogMessage(ServiceFaultedCode, ConfigurationReplication, MessageType.Error, null, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ServiceFaulted);
        }

        public static void ServiceOpened(Uri address)
        {
            // address is both the trace argument and the value formatted into the resource
            // message. A null Uri formats as an empty string.
            ConfigurationReplicationTracer.Tracer.WriteInformation("The WCF service opened at: {0}.", new object[] { address });
            // The explicit object array binds as the params array, so address is argument {0} of
            // the format.
            Logger.LogMessage(ServiceOpenedCode, ConfigurationReplication, MessageType.Information, null, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.ServiceOpenedFormat, new object[] { address }));
        }

        public static void ServiceTerminating()
        {
            // Information entry under code 2, with no exception and fixed resource text.
            ConfigurationReplicationTracer.Tracer.WriteInformation("Terminating the WCF service.", new object[0]);
            Logger.LogMessage(ServiceTerminatingCode, ConfigurationReplication, MessageType.Information, null, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.TerminatingService);
        }

        public static void StartUpdateAllServers(Exception ex)
        {
            // Fixed trace text without the exception; ex reaches only the Error entry under code
            // 14.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to start the all-server config update", new object[0]);
            Logger.LogMessage(StartUpdateAllServersCode, ConfigurationReplication, MessageType.Error, ex, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.UnableToStartAllServerUpdate);
        }

        public static void StartUpdateServer(Exception ex)
        {
            // Same shape as StartUpdateAllServers, under code 15.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to start config update from cluster", new object[0]);
            Logger.LogMessage(StartUpdateCode, ConfigurationReplication, MessageType.Error, ex, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.UnableToStartServerUpdate);
        }

        internal static void SyncNotfificationEndFailure(Exception ex, string serverName)
        {
            // Traced at Information level with only serverName. The exception reaches only the
            // event entry, which is logged as Error under NotifyRemoteFinishError (0x1b, 27).
            ConfigurationReplicationTracer.Tracer.WriteInformation("Failure occured during sync end notification: {0}", new object[] { serverName });
            Logger.LogMessage(NotifyRemoteFinishError, ConfigurationReplication, MessageType.Error, ex, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.RemoteSyncEndNotfiyError, serverName));
        }

        internal static void SyncNotfificationProgressFailure(Exception ex, string serverName)
        {
            // Code 30 is written in decimal; it sits just above RemoteSyncFinish (0x1d, 29).
            ConfigurationReplicationTracer.Tracer.WriteInformation("Failure occured during sync progress notification: {0}", new object[] { serverName });
            Logger.LogMessage(NotifyRemoteProgressError, ConfigurationReplication, MessageType.Error, ex, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.RemoteSyncNotfiyProgressError, serverName));
        }

        internal static void SyncNotfificationStartFailure(Exception ex, string serverName)
        {
            // Code 0x1a is 26, the first of the three sync notification failure codes (26, 27 and
            // 30).
            ConfigurationReplicationTracer.Tracer.WriteInformation("Failure occured during sync start notification: {0}", new object[] { serverName });
            Logger.LogMessage(NotfiyRemoteStartError, ConfigurationReplication, MessageType.Error, ex, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.RemoteSyncStartNotfiyError, serverName));
        }

        internal static void SyncNotfificationTimeout(string serverName, int minutesTimeout)
        {
            // The trace and resource arguments come in opposite orders. With serverName "NodeB"
            // and minutesTimeout 5, the trace receives {"5", "NodeB"}, so {0} is the minutes and
            // {1} the server. The resource format instead receives "NodeB" first and the int 5
            // second.
            ConfigurationReplicationTracer.Tracer.WriteInformation("Timeout occured waiting '{0}' minutes for remote server to report the notification status: {1}", new object[] { minutesTimeout.ToString(), serverName });
            Logger.LogMessage(NotificationTimeoutCode, ConfigurationReplication, MessageType.Error, null, string.Format(Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.SynchronisationTimeout, serverName, minutesTimeout));
        }

        public static void TerminationError(Exception exception)
        {
            // Error entry under code 4, with the exception both traced and attached.
            ConfigurationReplicationTracer.Tracer.WriteError("The following error occurred whilst terminating the WCF service: {0}", new object[] { exception });
            Logger.LogMessage(TerminateExceptionCode, ConfigurationReplication, MessageType.Error, exception, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.TerminateException);
        }

        public static void TerminationTimeout(Exception exception)
        {
            // The exception appears only in the trace arguments. LogMessage receives null, so the
            // entry under code 3 holds only the resource text.
            ConfigurationReplicationTracer.Tracer.WriteError("Timeout during WCF Service termination: {0}", new object[] { exception });
            Logger.LogMessage(TerminateTimeoutCode, ConfigurationReplication, MessageType.Error, null, Obrotro.DeliveryServices.ConfigurationReplication.Properties.Resources.TerminateTimeout);
        }
    }
}
