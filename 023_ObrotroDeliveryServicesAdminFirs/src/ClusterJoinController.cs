/*
 * Runs a blocking, polling join of this server into an existing cluster and records the result in
 * a shared JoinResponse and a JoinClusterViewModel. DoJoinCluster starts the local join service
 * and initiates the join against an authorizer host with a passcode. It then waits out
 * authorization, monitors join progress and, on success, monitors the configuration download,
 * updating the view model as it goes. Each step records failures in JoinResponse instead of
 * throwing, and the service is stopped in a finally block whatever the outcome. ViewModel must be
 * assigned first, and the calling thread is blocked, sleeping in half-second steps, until the join
 * ends.
 */
namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode
{
    using System;
    using System.Threading;

    using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Dialogs.JoinCluster;
    using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
    using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

    public class ClusterJoinController
    {        
        public ClusterJoinController()
        {
            ClusterBL = IoC.Resolve<IClusterConfigurationBL>();
            ConfigReplicationBL = IoC.Resolve<IConfigurationReplicationBL>();

            ServiceStarted = false;
            JoinResponse = new ClusterJoinResponse();
        }

        //
        // Properties

        private IClusterConfigurationBL ClusterBL { get; set; }
        private IConfigurationReplicationBL ConfigReplicationBL { get; set; }

        /// <summary>
        /// True only between a successful ClusterBL.StartJoinService and the next StopService, so
        /// the service is not started twice and the repeated StopService calls on failure paths and
        /// in the finally block do nothing after the first.
        /// </summary>
        private bool ServiceStarted { get; set; }
        /// <summary>
        /// Set when the configuration download ends in Errored or its polling throws; stays false
        /// if the join never reaches that stage.
        /// </summary>
        public bool ReceiveConfigurationErrored { get; private set; }

        public JoinClusterViewModel ViewModel { get; set; }
        /// <summary>
        /// Created once in the constructor and mutated in place by whichever step ends the join, so
        /// reusing an instance starts from the previous status.
        /// </summary>
        public ClusterJoinResponse JoinResponse { get; private set; }

        public void DoJoinCluster(string authorizerHostname, string authorizerPasscode)
        {
            Logger.TraceInfo("ClusterJoinController.DoJoinCluster: Start");

            // Busy stays set through service start and authorization; it is cleared only when the
            // join moves on to progress monitoring.
            ViewModel.IsBusy = true;

            try
            {
                // Short-circuit order: InitiateJoin runs only once the service is running, and
                // either failure has already written Error into JoinResponse.
                if (StartJoinService() && InitiateJoin(authorizerHostname, authorizerPasscode))
                {
                    ClusterJoinResponse response = GetJoinAuthorisationResult();

                    // A terminal status right after authorization, such as Rejected or the Error
                    // that GetJoinAuthorisationResult returns on an exception (JoinResponse
                    // itself), is copied straight into the result without monitoring.
                    if (!IsInProgress(response.Status))
                    {
                        JoinResponse.Status = response.Status;
                        JoinResponse.StatusMessage = response.StatusMessage;
                    }
                    else
                    {
                        ViewModel.IsBusy = false;

                        MonitorJoinProgress();

                        if (JoinResponse.Status == ClusterJoinStatus.Success)
                        {
                            MonitorReceiveConfiguration();
                        }                        
                    }
                }
            }
            finally
            {
                StopService();
            }
        }

        /// <summary>
        /// Returns true if the service is running, including when an earlier call started it; a
        /// false result or an exception records Error with the start-failure message.
        /// </summary>
        private bool StartJoinService()
        {
            Logger.TraceInfo("[ClusterJoinController::StartJoinService] Starting Join Service");

            try
            {
                if (!ServiceStarted)
                {
                    ServiceStarted = ClusterBL.StartJoinService();
                    if (!ServiceStarted)
                    {
                        Logger.TraceError("[ClusterJoinController::StartJoinService] Unable to start join service");

                        JoinResponse.Status = ClusterJoinStatus.Error;
                        JoinResponse.StatusMessage = Resources.UnableToStartJoinService_Error_Text;

                        return false;
                    }
                }                
            }
            catch (Exception exception)
            {
                Logger.TraceError("[ClusterJoinController::StartJoinService] Exception start join service: {0}", exception);
                StopService();

                JoinResponse.Status = ClusterJoinStatus.Error;
                JoinResponse.StatusMessage = Resources.UnableToStartJoinService_Error_Text;

                return false;
            }

            return true;
        }

        private bool InitiateJoin(string authorizerHostname, string passcode)
        {
            Logger.TraceInfo("[ClusterJoinController::InitiateJoin] Initiating cluster join");
            
            try
            {
                // Any status other than JoinerJoinInitiated, including an error from the service,
                // is replaced with a generic local failure message.
                ClusterResponse response = ClusterBL.InitiateClusterJoin(authorizerHostname, passcode);

                if (response.Status != ClusterJoinStatus.JoinerJoinInitiated)
                {
                    Logger.TraceError("[ClusterJoinController::InitiateJoin] Unable to initiate join");
                    StopService();

                    JoinResponse.Status = ClusterJoinStatus.Error;
                    JoinResponse.StatusMessage = Resources.UnableToStartClusterJoin_Error_Text;

                    return false;
                }
            }
            catch(Exception exception)
            {
                Logger.TraceError("[ClusterJoinController::InitiateJoin] Exception initiating join: {0}", exception);
                StopService();

                JoinResponse.Status = ClusterJoinStatus.Error;
                JoinResponse.StatusMessage = Resources.UnableToStartClusterJoin_Error_Text;

                return false;
            }
            return true;
        }

        /// <summary>
        /// Polls every half second with no time limit while the status is JoinerAuthorizing and
        /// returns the first other status; on an exception it returns JoinResponse set to Error,
        /// which DoJoinCluster treats as terminal.
        /// </summary>
        private ClusterJoinResponse GetJoinAuthorisationResult()
        {
            try
            {
                ClusterJoinResponse response = ClusterBL.GetLocalJoinServiceStatus();

                while (response.Status == ClusterJoinStatus.JoinerAuthorizing) {
                    Thread.Sleep(TimeSpan.FromSeconds(0.5));
                    response = ClusterBL.GetLocalJoinServiceStatus();
                }

                return response;
            }
            catch (Exception exception)
            {
                Logger.TraceError("[ClusterJoinController::GetJoinAuthorisationResult] Exception waiting for authorization: {0}", exception);

                JoinResponse.Status = ClusterJoinStatus.Error;
                JoinResponse.StatusMessage = Resources.ErrorMonitoringJoin_Error_Text;

                return JoinResponse;
            }
        }
        
        /// <summary>
        /// Two phases: wait out JoinerRetrievingDetails, then, if still in progress, switch the
        /// dialog to its progress layout and poll until a terminal status. The last status seen, or
        /// Error on exception, becomes the result.
        /// </summary>
        private void MonitorJoinProgress()
        {
            Logger.TraceInfo("[ClusterJoinController::MonitorJoinProgress] Monitoring join progress");

            ClusterJoinResponse response = null;

            try
            {
                // The do-while always sleeps and re-reads at least once, so this first reading
                // only matters if that read throws, giving the catch block a status to report.
                response = ClusterBL.GetLocalJoinServiceStatus();

                do
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.5));
                    response = ClusterBL.GetLocalJoinServiceStatus();
                } while (response.Status == ClusterJoinStatus.JoinerRetrievingDetails);

                if (IsInProgress(response.Status))
                {
                    ViewModel.ShowHeaderContent = false;
                    ViewModel.InProgress = true;
                    ViewModel.Title = Resources.JoinExistingClusterDialog_JoiningServerGroup;
                    ViewModel.Description = null;
                    ViewModel.InProgressMessage = Resources.JoinExistingClusterDialog_StatusMessage_Preparing;

                    do
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(0.5));

                        response = ClusterBL.GetLocalJoinServiceStatus();
                        Logger.TraceInfo("ClusterJoinController.MonitorJoinProgress: CurrentUpdateStatus is {0} - {1}", response.Status, response.StatusMessage);
                        ViewModel.ProgressPercent = GetProgressPercent(ViewModel.ProgressPercent, response.Status);

                    } while (IsInProgress(response.Status));
                }

                JoinResponse.Status = response.Status;
                JoinResponse.StatusMessage = response.StatusMessage;
            }
            catch (Exception exception)
            {
                Logger.TraceError("[ClusterJoinController::MonitorJoinProgress] Exception monitoring the join: {0}", exception);

                JoinResponse.Status = ClusterJoinStatus.Error;

                // If the very first read threw, response is still null and the generic message is
                // used.
                if (response != null)
                {
                    JoinResponse.StatusMessage = string.Format(Resources.ErrorMonitoringJoin_Error_FormatText, response.Status);
                }
                else
                {
                    JoinResponse.StatusMessage = Resources.ErrorMonitoringJoin_Error_Text;
                }
            }
        }

        /// <summary>
        /// Only these four statuses are terminal; every other value, including one not named here,
        /// counts as running and keeps the polling loops going.
        /// </summary>
        private bool IsInProgress(ClusterJoinStatus status)
        {
            switch (status)
            {
                case ClusterJoinStatus.AuthPasscodeProvided:
                case ClusterJoinStatus.Rejected:
                case ClusterJoinStatus.Error:
                case ClusterJoinStatus.Success:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Maps join stages onto 0 to 50, leaving 50 to 100 for the download. The value rises by
        /// one per call below 50, is capped at 30 for early stages, held within 31 to 49 while
        /// configuring, and jumps to 50 on success. For example, 12 with JoinerConfiguring becomes
        /// 13 and is raised to 31; 29 with another status becomes 30 and then stays at 30.
        /// </summary>
        private int GetProgressPercent(int currentPercent, ClusterJoinStatus status)
        {
            if (currentPercent < 50)
            {
                currentPercent++;
            }

            switch (status)
            {
                case ClusterJoinStatus.JoinerConfiguring:
                    {
                        if (currentPercent < 31)
                        {
                            currentPercent = 31;
                        }

                        return Math.Min(currentPercent, 49);
                    }
                case ClusterJoinStatus.Success:
                    return 50;

                default:
                    {
                        return Math.Min(currentPercent, 30);
                    }
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed so cleanup in failure paths and the finally block
        /// never throws.
        /// </summary>
        private void StopService()
        {
            Logger.TraceInfo("[ClusterJoinController::StopService] Stop join service");

            try
            {
                if (ServiceStarted)
                {
                    ClusterBL.StopJoinService();
                    ServiceStarted = false;
                }                
            }
            catch (Exception exception)
            {
                Logger.LogException(exception, Resources.ExceptionStoppingJoinService_LogMessage);
            }
        }

        /// <summary>
        /// Polls replication state every half second until IsReceiveConfigurationCompleted reports
        /// done, then reads it once more and judges the outcome by LastUpdateStatus rather than the
        /// status that ended the loop.
        /// </summary>
        private void MonitorReceiveConfiguration()
        {
            try
            {
                ViewModel.InProgressMessage = Resources.JoinExistingClusterDialog_StatusMessage_DownloadingConfiguration;

                SynchronisationState synchronisationState;
                do
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.5));

                    synchronisationState = ConfigReplicationBL.GetLocalSynchronisationState();
                    Logger.TraceInfo("ClusterJoinController.MonitorReceiveConfiguration: CurrentUpdateStatus is {0}", synchronisationState.CurrentUpdateStatus);
                    // Integer division maps download progress onto the upper half: 37 shows 50 +
                    // 18 = 68, and 100 shows 100.
                    ViewModel.ProgressPercent = 50 + synchronisationState.CurrentUpdateProgress / 2;

                } while (!IsReceiveConfigurationCompleted(synchronisationState.CurrentUpdateStatus, synchronisationState.LastEndTime));
                synchronisationState = ConfigReplicationBL.GetLocalSynchronisationState();
                ReceiveConfigurationErrored = (synchronisationState.LastUpdateStatus == UpdateStatus.Errored);
            }
            catch (Exception exception)
            {
                Logger.TraceError("[ClusterJoinController::MonitorReceiveConfiguration] Exception monitoring the configuration copy: {0}", exception);

                ReceiveConfigurationErrored = true;
            }
        }

        /// <summary>
        /// Errored ends the wait at once; any unlisted status ends it only once LastEndTime is no
        /// longer DateTime.MinValue, so an idle state before any update has finished keeps the loop
        /// polling.
        /// </summary>
        private bool IsReceiveConfigurationCompleted(UpdateStatus status, DateTime lastEndTime)
        {
            switch (status)
            {
                case UpdateStatus.Initializing:
                case UpdateStatus.Requested:
                case UpdateStatus.Verifying:
                case UpdateStatus.Waiting:
                case UpdateStatus.BackingUpDatabase:
                case UpdateStatus.LoadingDatabase:
                case UpdateStatus.UpdatingDatabase:
                case UpdateStatus.DisablingAutoUpgrade:
                    return false;
                case UpdateStatus.Errored:
                    return true;
                default:
                    return lastEndTime != DateTime.MinValue;
            }
        }
    }
}
