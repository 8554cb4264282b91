/*
 * Pushes this server's configuration to the other cluster members and reports progress into a
 * PropagationProgressViewModel until replication ends. DoPropagateConfiguration records the local
 * server, the local end time of the last synchronisation and a baseline for each remote member,
 * lists those members in the view model, starts the push, then monitors on the same thread. The
 * monitor polls the local synchronisation state every half second, scales its cluster progress
 * into the view model and updates each member's status text. It stops once the local overall
 * status maps to Completed or Errored. GetSummarySynchronizationState turns a raw status plus an
 * end time, compared with a stored baseline, into that summary.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models;
using System.Linq;
using System.Threading;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    /// <summary>
    /// Per-run state lives in instance fields that each DoPropagateConfiguration call overwrites,
    /// so two runs on one instance would share the same baseline and member table.
    /// </summary>
    public class ClusterPropagateController
    {
        #region Construction
        public ClusterPropagateController()
        {
            this.clusterConfigurationBL = IoC.Resolve<IClusterConfigurationBL>();
            this.configurationReplicationBL = IoC.Resolve<IConfigurationReplicationBL>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Used for caller UI.
        /// </summary>
        public ScopeNode.Controls.PropagationProgressViewModel ProgressViewModel { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Perform the actual pushing of configuration from this server,
        /// out to the other cluster members.
        /// </summary>
        public void DoPropagateConfiguration()
        {
            // A start of 0 lets the calibrated progress span the whole 0 to 100 range.
            DoPropagateConfiguration(0);
        }

        /// <summary>
        /// ProgressViewModel must be assigned before this call because it is written to at once.
        /// The startPercent lets a caller keep the lower part of the bar for earlier work.
        /// Exceptions raised before monitoring begins, such as from the push, are not caught here
        /// and reach the caller.
        /// </summary>
        public void DoPropagateConfiguration(int startPercent)
        {
            Logger.TraceInfo("ClusterPropagatecontroller.DoPropagateConfiguration: {0}", startPercent);

            // Initiate the configuration update propagation to the other cluster servers.'
            ProgressViewModel.ProgressPercent = startPercent;
            var powerShellUtilities = IoC.Resolve<IUtilitiesBL>();
            
            // Get local server info
            this.localServer = powerShellUtilities.LocalServer;
            // Get last sync end time
            var localServerState = this.configurationReplicationBL.GetLocalSynchronisationState();
            // The end time is captured before the push starts, so completion can later be detected
            // as a change in this value.
            this.lastSyncEndTime = localServerState.LastEndTime;

            // Get the cluster member servers excluding this server
            var clusterMembers = this.clusterConfigurationBL.GetClusterMembersName();

            // Case-insensitive keys let status reports match members whatever the casing of their
            // names. Adding two members whose names differ only by case throws.
            this.clusterLastSyncEndTimes = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
            // The local host is left out, so only remote servers are listed and tracked.
            foreach (var member in clusterMembers.Where(member => !member.Equals(this.localServer.Hostname, StringComparison.InvariantCultureIgnoreCase)))
            {
                // Display list of servers that are involved in propagation
                ProgressViewModel.AddItem(member.ToUpper(), ScopeNode.Properties.Resources.SummarySynchronizationState_NotStarted);

                // MinValue is the baseline for each member, so any real end time reported later
                // counts as changed and the member reads as Completed once it is no longer in
                // progress.
                this.clusterLastSyncEndTimes.Add(member, DateTime.MinValue);
            }
            // Set the header titles for the servers and status list
            ProgressViewModel.KeyTitle = ScopeNode.Properties.Resources.PropagatingChangesMessageBox_Servers;
            // The column titles are set after the items are added; both must be in place before
            // monitoring starts updating status texts.
            ProgressViewModel.ValueTitle = ScopeNode.Properties.Resources.PropagatingChangesMessageBox_Status;

            // Initiate propagation of the changes to all members of the cluster.
            configurationReplicationBL.PushConfigurationToCluster();

            // monitor the propagation progress;
            MonitorPropagationProgress(startPercent);
        }

        /// <summary>
        /// Monitor the progress of the propagation process
        /// </summary>
        private void MonitorPropagationProgress(int startPercent)
        {
            Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProgress: Monitoring the propagation process");
            
            // Any exception during monitoring is only logged through OnPropagationError, and
            // IsCompleted and IsErrored are then left as they were.
            try
            {
                // Declared outside the loop so the while condition can test the last state that
                // was read.
                SynchronisationState currentState;
                // Monitoring the synchronisation progress,
                // until all configuration has been successfully applied to the rest of the cluster.
                do
                {
                    // Pause for a short while to not overload the service requests.
                    Thread.Sleep(TimeSpan.FromSeconds(0.5));

                    // Determine the current status of the synchronisation
                    currentState = configurationReplicationBL.GetLocalSynchronisationState();
                
                    Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProcess: CurrentUpdateStatus is {0}", currentState.CurrentUpdateStatus);

                    // Update progress
                    ProgressViewModel.ProgressPercent = CalibratedPercent(currentState.ClusterUpdateProgress, startPercent);

                    // Loop statuses collected from each cluster server
                    foreach (var clusterServerState in currentState.ServerStates)
                    {
                        // The local server also appears in ServerStates and is skipped, matching
                        // its exclusion from the member table.
                        if (clusterServerState.ServerName.Equals(
                            this.localServer.Hostname, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // skip localhost
                            continue;
                        }
                        Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProcess: {0} status is {1}",
                            clusterServerState.ServerName, clusterServerState.LastUpdateStatus);

                        // Send notification to show progress of each server
                        Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProcess: Sending updated progress message to '{0}'", clusterServerState.ServerName);

                        // Only servers recorded at the start get a row update; servers that appear
                        // later in the reports are ignored.
                        if (this.clusterLastSyncEndTimes.ContainsKey(clusterServerState.ServerName))
                        {
                            // Compares the server's reported end time with its MinValue baseline;
                            // for example, status Idle with any non-MinValue end time gives
                            // Completed.
                            var state = GetSummarySynchronizationState(clusterServerState.LastUpdateStatus,
                                clusterServerState.LastEndTime, this.clusterLastSyncEndTimes[clusterServerState.ServerName]);

                            Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProcess: Found server '{0}', updating status text to '{1}'.",
                                clusterServerState.ServerName, StateDescription(state));

                            // Names are upper-cased to match the keys used when the rows were
                            // added.
                            ProgressViewModel.UpdateItem(clusterServerState.ServerName.ToUpper(),
                                StateDescription(state));
                        }
                    }
                } while (!IsSynchronizationCompleted(currentState));

                // The state is read once more after the loop so the error check uses per-server
                // results that are at least as recent as the one that ended polling.
                currentState = configurationReplicationBL.GetLocalSynchronisationState();
                bool completedWithErrors = false;
                SummarySynchronizationState summaryState;
                foreach (var clusterServerState in currentState.ServerStates)
                {
                    if (this.clusterLastSyncEndTimes.ContainsKey(clusterServerState.ServerName))
                    {
                        summaryState = GetSummarySynchronizationState(clusterServerState.LastUpdateStatus,
                            clusterServerState.LastEndTime, this.clusterLastSyncEndTimes[clusterServerState.ServerName]);

                        // The loop breaks on the first errored member, so the flag stays true once
                        // set; otherwise it ends false.
                        completedWithErrors = summaryState == SummarySynchronizationState.Errored;
                        if (completedWithErrors)
                        {
                            break;
                        }
                    }
                }

                // IsCompleted is set whether or not errors occurred, and IsErrored tells the two
                // outcomes apart.
                ProgressViewModel.IsCompleted = true;
                ProgressViewModel.IsErrored = completedWithErrors;
            }
            catch (Exception ex)
            {
                OnPropagationError(ex);
            }
        }

        /// <summary>
        /// Completion is judged from the local overall status against the end time captured before
        /// the push. An Unknown result, meaning not in progress with an unchanged end time, keeps
        /// the polling loop running.
        /// </summary>
        private bool IsSynchronizationCompleted(SynchronisationState currentState)
        {
            Logger.TraceInfo("IsSynchronizationCompleted: Current Status for progress check: {0}.", currentState.CurrentUpdateStatus);
            DumpSynchronizationState(currentState);

            var summaryState = GetSummarySynchronizationState(currentState.CurrentUpdateStatus, currentState.LastEndTime, this.lastSyncEndTime);
            return (summaryState == SummarySynchronizationState.Completed ||
                   summaryState == SummarySynchronizationState.Errored);
        }

        /// <summary>
        /// Writes the overall state and each server state to the trace log. A null state or a null
        /// server list ends the dump early instead of throwing.
        /// </summary>
        private void DumpSynchronizationState(SynchronisationState currentState)
        {
            if (currentState == null)
            {
                Logger.TraceInfo("Synchronisation State is (null).");
                return;
            }

            Logger.TraceInfo("SynchronisationState Details for Server: {0}", currentState.ServerName);
            Logger.TraceInfo(
                "[Last Status: {0}] [Current Status: {1}] [Last Start Time: {2}] [Last End Time: {3}] [Last Error: {4}]",
                currentState.LastUpdateStatus, currentState.CurrentUpdateStatus, currentState.LastStartTime, currentState.LastEndTime, currentState.LastError);

            if (currentState.ServerStates == null)
            {
                return;
            }

            foreach (ServerSynchronisationState serverState in currentState.ServerStates)
            {
                Logger.TraceInfo("SynchronisationState Details for Server: {0}", serverState.ServerName);
                Logger.TraceInfo(
                    "[Last Status: {0}] [Last Start Time: {1}] [Last End Time: {2}] [Last Error: {3}]",
                    serverState.LastUpdateStatus, serverState.LastStartTime, serverState.LastEndTime, serverState.LastError);
            }
        }

        /// <summary>
        /// The eight working statuses map to InProgress and Failed maps to Errored. Any other
        /// status is Completed when lastEndTime differs from compareEndTime, or Unknown when they
        /// are equal. For example, an idle status with an end time equal to the stored baseline
        /// gives Unknown.
        /// </summary>
        private static SummarySynchronizationState GetSummarySynchronizationState(UpdateStatus updateStatus, DateTime lastEndTime, DateTime compareEndTime)
        {
            Logger.TraceInfo("GetSummarySynchronizationState: Status:{0}", updateStatus);

            switch (updateStatus)
            {
                case UpdateStatus.Synchronising:
                case UpdateStatus.ValidatingReplicationFile:
                case UpdateStatus.CreatingReplicationFile:
                case UpdateStatus.ProcessingReplicationFile:
                case UpdateStatus.ValidatingReplicationArchive:
                case UpdateStatus.ExtractingReplicationArchive:
                case UpdateStatus.ProcessingReplicationArchive:
                case UpdateStatus.UpdatingCluster:
                    return SummarySynchronizationState.InProgress;
                case UpdateStatus.Failed:
                    return SummarySynchronizationState.Errored;
                default:
                    // Serverstate which is not in progress is deemed as completed if the endtime has changed.
                    var notInProgressState = lastEndTime != compareEndTime ? SummarySynchronizationState.Completed : SummarySynchronizationState.Unknown;
                    // Logs the chosen state together with both times, so a loop that keeps reading
                    // Unknown can be traced to an unchanged end time.
                    Logger.TraceInfo("Synchronization state? {0} " + "(currentState.LastEndTime {1}, lastSyncEndTime {2}).", notInProgressState, lastEndTime, compareEndTime);
                    return notInProgressState;
            }

        }

        /// <summary>
        /// Builds a resource key from the enum type and value name. For example, Completed becomes
        /// SummarySynchronizationState_Completed. A missing resource gives null text.
        /// </summary>
        private static string StateDescription(SummarySynchronizationState state)
        {
            var keyName = string.Format("{0}_{1}", state.GetType().Name, state);
            return ScopeNode.Properties.Resources.ResourceManager.GetString(keyName);
        }

        /// <summary>
        /// Maps 0 to 100 onto startPercent to 100 with integer arithmetic. For example, start 40
        /// and percent 50 give upper 60, amount 30 and result 70. Start 33 and percent 50 give 3350
        /// / 100 = 33, so the result is 66.
        /// </summary>
        private int CalibratedPercent(int percent, int startPercent)
        {
            int upperPercent = 100 - startPercent;
            int progressAmount = (upperPercent * percent) / 100;

            return startPercent + progressAmount;
        }

        /// <summary>
        /// Only logs the exception with a fixed resource text; the view model is not updated here.
        /// </summary>
        private void OnPropagationError(Exception exception)
        {
            Logger.LogException(exception,
                ScopeNode.Properties.Resources.Synchronization_Exception_Log_Text);
        }
        #endregion

        #region Fields
        private readonly IClusterConfigurationBL clusterConfigurationBL;
        /// <summary>
        /// Supplies both the push and every synchronisation state read by the monitor.
        /// </summary>
        private readonly IConfigurationReplicationBL configurationReplicationBL;
        /// <summary>
        /// Its Hostname filters the local server out of the member list and out of each status
        /// report.
        /// </summary>
        private ServerInfo localServer;
        /// <summary>
        /// The local baseline end time that IsSynchronizationCompleted compares against.
        /// </summary>
        private DateTime lastSyncEndTime;
        /// <summary>
        /// Remote member names mapped to their baseline end times; it also decides which servers
        /// get row updates.
        /// </summary>
        private Dictionary<string, DateTime> clusterLastSyncEndTimes;
        #endregion

    }
}
