/*
 * Status vocabulary and state snapshots for configuration synchronisation. UpdateStatus lists the
 * states and stages a server or cluster update can report. ServerSynchronisationState records one
 * server's last run: status, start, end, last notification, error and progress.
 * SynchronisationState extends it with the node's current status, a synchronisation-level GUID,
 * the per-server states for the cluster and the overall cluster progress.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus
{
    /// <summary>
    /// Values are implicit and start at Unknown = 0, so a default-initialised UpdateStatus reads as
    /// Unknown. Inserting a member shifts the numeric value of every member after it.
    /// </summary>
    public enum UpdateStatus
    {
        Unknown,
        UpdatingCluster, 
        InProgress, 
        Errored, 
        Idle, 
        Complete, 
        ClusterCompleted,
        FrameworkTenants, 
        Features, 
        FeatureInstances, 
        Configuration, 
        Certificates, 
        FrameworkProperties, 
        InstanceFiles, 
        AdhocFolderFiles, 
        RestartServices,

        // The states that the replication service and its clients report in this version.
        ConfigurationSynchronised,
        Error,
        Failed,
        Finished,
        GettingFeatureConfigurationFile,
        GettingFrameWorkProperties,
        GettingFrameworkTenants,
        GettingInstalledFeatureClasses,
        GettingInstanceFile,
        GettingInstantiatedFeatureClasses,
        GettingReplicationFile,
        GettingStoreCertificates,
        None,
        PerformingConsistencyChecks,
        PerformingFileUpdates,
        PerformingReplicatedFolderUpdates,
        Preparing,
        RestartingServices,
        RetrievingCertificates,
        RetrievingFeatureClassesInfo,
        RetrievingFeatureConfiguration,
        RetrievingFeatureInstancesInfo,
        RetrievingFrameworkProperties,
        RetrievingTenantList,
        Succeeded,
        Success,

        // The stages of an update as the admin console names them.
        Synchronising,
        ValidatingReplicationFile,
        CreatingReplicationFile,
        ProcessingReplicationFile,
        ValidatingReplicationArchive,
        ExtractingReplicationArchive,
        ProcessingReplicationArchive,
        Initializing,
        Requested,
        Verifying,
        Waiting,
        BackingUpDatabase,
        LoadingDatabase,
        UpdatingDatabase,
        DisablingAutoUpgrade
    }

        

    public class ServerSynchronisationState
    {
        /// <summary>
        /// Protected so that SynchronisationState can derive from it. Every property keeps its
        /// default value.
        /// </summary>
        protected ServerSynchronisationState()
        {
        }

        /// <summary>
        /// Parameter order differs from property order: progress comes second, and lastNotification
        /// comes last after lastError. Check the order carefully when calling with positional
        /// arguments.
        /// </summary>
        public ServerSynchronisationState(
            string serverName, 
            int currentUpdateProgress, 
            UpdateStatus lastUpdateStatus, 
            DateTime lastStart, 
            DateTime lastEnd, 
            string lastError,
            DateTime lastNotification)
        {
            ServerName = serverName;
            LastUpdateStatus = lastUpdateStatus;
            LastStartTime = lastStart;
            LastEndTime = lastEnd;
            LastError = lastError;
            CurrentUpdateProgress = currentUpdateProgress;
            LastNotifyTime = lastNotification;
        }

        public string ServerName { get; set; }
        public UpdateStatus LastUpdateStatus { get; set; }
        public DateTime LastStartTime { get; set; }
        public DateTime LastNotifyTime { get; set; }
        public DateTime LastEndTime { get; set; }
        public string LastError { get; set; }
        /// <summary>
        /// Progress is a plain int. Neither class enforces a range on it.
        /// </summary>
        public int CurrentUpdateProgress { get; set; }
    }

    public class SynchronisationState : ServerSynchronisationState
    {
        /// <summary>
        /// Leaves ServerStates null and every other value at its default.
        /// </summary>
        private SynchronisationState()
        {
        }

        /// <summary>
        /// Passes serverName, currentUpdateProgress, lastUpdateStatus, lastStart, lastEnd,
        /// lastError and lastNotification to the base, in the base's own order. The current status
        /// comes before the progress here, but the base expects the progress second.
        /// </summary>
        public SynchronisationState(string serverName,
            UpdateStatus currentUpdateStatus, int currentUpdateProgress,
            UpdateStatus lastUpdateStatus,
            DateTime lastStart,
            DateTime lastEnd,
            string lastError,
            Guid synchronisationLevel,
            IList<ServerSynchronisationState> serverStates,
            int clusterUpdateProgress,
            DateTime lastNotification) : base(serverName, currentUpdateProgress, lastUpdateStatus, lastStart, lastEnd, lastError, lastNotification)
        {
            CurrentUpdateStatus = currentUpdateStatus;
            ServerSynchronisationLevel = synchronisationLevel;
            // Keeps the caller's list reference, so later changes to that list are visible through
            // ServerStates.
            ServerStates = serverStates;
            ClusterUpdateProgress = clusterUpdateProgress;
        }

        public IList<ServerSynchronisationState> ServerStates { get; set; }
        public Guid ServerSynchronisationLevel { get; set; }
        public UpdateStatus CurrentUpdateStatus { get; set; }
        /// <summary>
        /// Kept separate from CurrentUpdateProgress, which holds this server's own progress.
        /// </summary>
        public int ClusterUpdateProgress { get; set; }
    }
}
