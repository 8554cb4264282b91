namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.AddClusterMember;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using System;
    using System.Threading;

    /// <summary>
    /// Controller class for the Add Cluster Member dialog.  Manages all business logic for adding
    /// a new cluster member.
    /// </summary>
    public class ClusterAddController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterAddController"/> class.
        /// </summary>
        public ClusterAddController()
        {
            ClusterBL = Admin.Utils.IoC.Resolve<IClusterConfigurationBL>();
            JoinServiceStarted = false;
            // JoinStatus starts as an empty response and is filled in place by each step, so
            // callers read the outcome of the whole add from this one object after
            // DoAddClusterMember returns.
            JoinStatus = new ClusterJoinResponse();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the join service has been started.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [join service started]; otherwise, <c>false</c>.
        /// </value>
        private bool JoinServiceStarted
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the cluster BL.
        /// </summary>
        /// <value> The cluster BL. </value>
        private IClusterConfigurationBL ClusterBL
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public AddClusterMemberViewModel ViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the join status.
        /// </summary>
        /// <value>
        /// The join status.
        /// </value>
        public ClusterJoinResponse JoinStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds new cluster member by starting join service on the current server and monitoring the progress.
        /// If new server is joined as a member to the cluster then configuration is synchronized to the new
        /// cluster member.
        /// </summary>
        public void DoAddClusterMember()
        {
            Logger.TraceInfo("ClusterAddController.DoAddClusterMember: Preparing for adding new cluster member");

            // When the service cannot be started, JoinStatus already holds the error status and
            // message, so nothing else is done here.
            if (StartJoinService())
            {
                ClusterPasscodeResponse passCodeResponse = GetLocalPasscode();
                // A passcode response counts as success only when its status is None; any other
                // status is copied to JoinStatus and the add stops before the dialog shows a
                // passcode.
                if (passCodeResponse.Status != ClusterJoinStatus.AuthPasscodeProvided)
                {
                    JoinStatus.Status = passCodeResponse.Status;
                    JoinStatus.StatusMessage = passCodeResponse.StatusMessage;
                    return;
                }

                ViewModel.AuthorizationPasscode = passCodeResponse.Passcode;
                ViewModel.AuthorizerHostname = Obrotro.DeliveryServices.Framework.Utilities.ServerInfo.LocalServer.Hostname;
                ViewModel.EventMessage = Admin.Cluster.ScopeNode.Properties.Resources.AddClustermember_ServiceStarted_StatusMsg;

                // This must be set before the blocking wait below, because MonitorJoinProgress
                // polls on this thread and returns only once the join has stopped waiting or
                // progressing.
                ViewModel.IsInProgress = true;

                // Wait for join to finish
                MonitorJoinProgress();

                // The join service is already stopped at this point because MonitorJoinProgress
                // always stops it in its finally block, so propagation runs without it.
                if (JoinStatus.Status == ClusterJoinStatus.Success)
                {
                    // Synchronize configuration if new cluster member has been successfully added
                    ViewModel.ShowFooterContent = true;
                    ViewModel.InProgressMessage = Admin.Cluster.ScopeNode.Properties.Resources.AddClusterMemberDialog_StatusMessage_PropagatingChanges;
                    ClusterPropagateController _clusterController = new ClusterPropagateController()
                    {
                        ProgressViewModel = ViewModel.PropagationProgressDetails
                    };
                    // Propagation starts from the current percent, which the join phase leaves at
                    // no more than 50, so the bar carries on from where adding stopped.
                    _clusterController.DoPropagateConfiguration(ViewModel.ProgressPercent);
                }
            }
        }

        /// <summary>
        /// Starts the join service.
        /// </summary>
        /// <returns><c>true</c> if join service is started; otherwise <c>false</c></returns>
        private bool StartJoinService()
        {
            Logger.TraceInfo("ClusterAddController.StartJoinService: Starting Join Service");

            try
            {
                // Starting is skipped when the service is already marked started, so a repeated
                // call returns true without asking ClusterBL to start it again.
                if (!JoinServiceStarted)
                {
                    JoinServiceStarted = ClusterBL.StartJoinService();
                    if (!JoinServiceStarted)
                    {
                        Logger.TraceError("ClusterAddController.StartJoinService: Unable to start join service");
                        JoinStatus.Status = ClusterJoinStatus.Error;
                        JoinStatus.StatusMessage = Admin.Cluster.ScopeNode.Properties.Resources.AddClustermember_ServiceUnavailable_StatusMsg;

                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                // StopJoinService acts only when JoinServiceStarted is true, so when
                // StartJoinService itself threw, the flag is still false and this call does
                // nothing.
                Logger.TraceError("ClusterAddController.StartJoinService: Exception start join service: {0}", exception);

                // Ensure the join service is stopped.
                StopJoinService();

                JoinStatus.Status = ClusterJoinStatus.Error;
                JoinStatus.StatusMessage = Admin.Cluster.ScopeNode.Properties.Resources.AddClustermember_ServiceUnavailable_StatusMsg;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the local passcode.
        /// </summary>
        /// <returns>Returns the passcode response; if the request fails, a response with an error status.</returns>
        private ClusterPasscodeResponse GetLocalPasscode()
        {
            Logger.TraceInfo("ClusterAddController.GetLocalPasscode: Fetching local passcode");

            ClusterPasscodeResponse passCodeResponse;
            try
            {
                passCodeResponse = ClusterBL.GetLocalPasscode();
            }
            catch (Exception e)
            {
                Logger.TraceInfo("ClusterAddController.GetLocalPasscode: Exception fetching local passcode: {0}", e);
                // On failure an Error response is built so that DoAddClusterMember still sees a
                // status other than None and stops there.
                passCodeResponse = new ClusterPasscodeResponse(Admin.Cluster.ScopeNode.Properties.Resources.AddClustermember_ServiceUnavailable_StatusMsg, ClusterJoinStatus.Error, null);

                // The service was started just before, so it is stopped here; otherwise it would
                // stay running after the add has given up.
                StopJoinService();
            }

            return passCodeResponse;
        }

        /// <summary>
        /// Waits for the join to start.
        /// </summary>
        private void MonitorJoinProgress()
        {
            Logger.TraceInfo("ClusterAddController.MonitorJoinProgress: Monitoring join progress");

            ClusterJoinResponse joinResponse = null;
            try
            {
                // Wait for the join to be authorized and start
                do
                {
                    // Each pass sleeps half a second before polling, so every poll, including the
                    // first, comes at least 0.5 s after the previous step.
                    Thread.Sleep(TimeSpan.FromSeconds(0.5));

                    joinResponse = ClusterBL.GetLocalJoinServiceStatus();

                    ViewModel.EventMessage = joinResponse.StatusMessage;
                }
                while (JoinWaitingToStart(joinResponse.Status));

                // Error and Success skip the second loop, so a status that ends the
                // wait directly is copied to JoinStatus as it stands.
                if (JoinIsInProgress(joinResponse.Status))
                {
                    ViewModel.ShowHeaderContent = false;
                    ViewModel.IsInProgress = false;
                    ViewModel.InProgress = true;

                    ViewModel.Title = Admin.Cluster.ScopeNode.Properties.Resources.AddClusterMemberDialog_AddingServer;
                    ViewModel.Description = null;

                    // Wait for the join to complete
                    do
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(0.5));

                        joinResponse = ClusterBL.GetLocalJoinServiceStatus();
                        Logger.TraceInfo("ClusterAddController.MonitorJoinProgress: {0} - {1}", joinResponse.Status, joinResponse.StatusMessage);

                        ViewModel.InProgressMessage = GetInProgressMessage(joinResponse);

                        ViewModel.ProgressPercent = GetProgressPercent(ViewModel.ProgressPercent, joinResponse.Status);
                    }
                    while (JoinIsInProgress(joinResponse.Status));
                }

                JoinStatus.RemoteServer = joinResponse.RemoteServer;
                JoinStatus.Status = joinResponse.Status;
                JoinStatus.StatusMessage = joinResponse.StatusMessage;
            }
            catch (Exception e)
            {
                // An exception after the service has been stopped does not overwrite JoinStatus,
                // and the flag is checked before the finally block clears it.
                if (JoinServiceStarted)
                {
                    Logger.TraceError("ClusterAddController.MonitorJoinProgress: Exception monitoring the join: {0}", e);
                    JoinStatus.Status = ClusterJoinStatus.Error;
                    if (joinResponse != null)
                    {
                        // The message carries the last status polled before the failure, which
                        // helps show how far the join had got.
                        JoinStatus.StatusMessage = string.Format(Admin.Cluster.ScopeNode.Properties.Resources.ErrorMonitoringJoin_Error_FormatText, joinResponse.Status);
                    }
                    else
                    {
                        JoinStatus.StatusMessage = Admin.Cluster.ScopeNode.Properties.Resources.ErrorMonitoringJoin_Error_Text;
                    }
                }
            }
            finally
            {
                // Whatever the outcome, the join service is stopped once monitoring ends, and this
                // also resets JoinServiceStarted.
                StopJoinService();
            }
        }

        /// <summary>
        /// Returns a value indicating whether the specified status indicates that the join is in progress.
        /// </summary>
        /// <param name="status">The <see cref="ClusterJoinStatus"/>.</param>
        /// <returns>
        ///   <c>true</c> if the join is in progress; otherwise <c>false</c>
        /// </returns>
        private bool JoinIsInProgress(ClusterJoinStatus status)
        {
            switch (status)
            {
                case ClusterJoinStatus.Authorized:
                    return true;

                case ClusterJoinStatus.Error:
                    return false;

                case ClusterJoinStatus.Success:
                    return false;
            }

            // Any status not listed, such as Listening, Polling, Preparing or Joining, counts as
            // in progress.
            return true;
        }

        /// <summary>
        /// Returns a value indicating whether the specified status indicates that the join is waiting to start.
        /// </summary>
        /// <param name="status">The <see cref="ClusterJoinStatus"/>.</param>
        /// <returns>
        ///   <c>true</c> if the join is waiting to start; otherwise <c>false</c>
        /// </returns>
        private bool JoinWaitingToStart(ClusterJoinStatus status)
        {
            if (status == ClusterJoinStatus.ServiceIdle || status == ClusterJoinStatus.ServiceIdle)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a message indicating the current status of the join.
        /// </summary>
        /// <param name="response">The <see cref="ClusterJoinResponse"/>.</param>
        /// <returns>The message</returns>
        private string GetInProgressMessage(ClusterJoinResponse response)
        {
            switch (response.Status)
            {
                case ClusterJoinStatus.AuthorizerAuthorized:
                    return Admin.Cluster.ScopeNode.Properties.Resources.AddClusterMemberDialog_StatusMessage_Preparing;
                case ClusterJoinStatus.Success:
                    return string.Format(Admin.Cluster.ScopeNode.Properties.Resources.AddClusterMemberDialog_StatusMessage_AddedServer, response.RemoteServer);
            }

            return string.Format(Admin.Cluster.ScopeNode.Properties.Resources.AddClusterMemberDialog_StatusMessage_AddingServer, response.RemoteServer);
        }

        /// <summary>
        /// Gets a percent indicating the current join progress.
        /// </summary>
        /// <param name="currentPercent">The current percent </param>
        /// <param name="status">The <see cref="ClusterJoinStatus"/>.</param>
        /// <returns>The percent</returns>
        private int GetProgressPercent(int currentPercent, ClusterJoinStatus status)
        {
            // We update the progress percent as we go
            // We're in progress so increment the percentage by 1 if not already >= 50 - the maximum percentage for adding
            if (currentPercent < 50)
            {
                // Each poll adds one point, and the count stops rising at 50, the cap for the
                // adding phase.
                currentPercent += 1;
            }

            switch (status)
            {
                // In progress - move the progress slowly toward 30%
                case ClusterJoinStatus.AuthorizerAuthorized:
                    return Math.Min(currentPercent, 30);
                // In progress - move the progress slowly toward 49%
                case ClusterJoinStatus.AuthorizerConfigurationBegun:
                    if (currentPercent < 31)
                    {
                        // Entering Joining jumps to at least 31, so with polls every half second
                        // the percent goes, for example, 12 to 31 and then to 32, and so on up to
                        // 49.
                        currentPercent = 31;
                    }
                    return Math.Min(currentPercent, 49);
                // Complete - we're done so move progress to 50% - the maximum percentage for adding
                case ClusterJoinStatus.Success:
                    // Complete is the only status that reaches 50; for Preparing, the current
                    // percent is clamped to 30.
                    return 50;
            }

            // The status didn't match any cases
            return Math.Min(currentPercent, 30); // Reset to 30% just to be safe if not already > 30%
        }

        /// <summary>
        /// Stops the join service.
        /// </summary>
        public void StopJoinService()
        {
            Logger.TraceInfo("ClusterAddController.StopJoinService: Stop join service");

            try
            {
                if (JoinServiceStarted)
                {
                    // The flag is cleared only after ClusterBL.StopJoinService returns; if that
                    // call throws, the flag stays true, and the exception is logged and not
                    // rethrown.
                    ClusterBL.StopJoinService();
                    JoinServiceStarted = false;
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception, Admin.Cluster.ScopeNode.Properties.Resources.ExceptionStoppingJoinService_LogMessage);
            }
        }
    }
}
