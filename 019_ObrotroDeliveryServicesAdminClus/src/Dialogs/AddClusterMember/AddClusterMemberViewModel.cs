/*
 * View model for the add-cluster-member dialog. Initialize links the view model to its
 * ClusterAddController, then starts DoAddClusterMember on a BackgroundWorker. When the worker
 * ends, AddCompleted reads the controller's join status and the propagation error flag to choose
 * the final title, icon and message. Propagation progress arrives through
 * PropagationProgressDetails, whose change notifications are copied into this dialog's own
 * ProgressPercent. Cancel asks the controller to stop the join service.
 */
using System;
using System.Windows.Threading;
using System.Windows;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System.ComponentModel;
using System.Windows.Controls;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.AddClusterMember
{
    public class AddClusterMemberViewModel : ProgressMessageBoxViewModel, IPropagationProgressDetails
    {
        #region Construction
        /// <summary>
        /// Only the completion outcome is shown, so the OK button is hidden from the start.
        /// </summary>
        public AddClusterMemberViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            Logger.TraceInfo("Initializing AddClusterMemberViewModel.");

            WindowTitle = Resources.AddClusterMemberDialog_TitleText;
            Title = Resources.AddClusterMemberDialog_HeaderText;
            Description = Resources.AddClusterMemberDialog_DescriptionText;

            OkButtonVisibility = Visibility.Collapsed;

            PropagationProgressDetails = new PropagationProgressViewModel { ShowColumnTitles = true };
            // The subscription is made once here and is never removed; it keeps the dialog's
            // progress bar in step with the details model.
            PropagationProgressDetails.PropertyChanged += OnPropagationProgressDetailsPropertyChanged;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Controller must be set before this runs, since it is given this view model at once.
        /// Dispatcher.Invoke runs StartAdd synchronously on the dispatcher thread, so the worker
        /// starts from that thread.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Controller.ViewModel = this;
            ShowHeaderContent = true;
            IsInProgress = false;

            if (Dispatcher != null)
            {
                Dispatcher.Invoke(new Action(StartAdd));
            }
            else
            {
                StartAdd();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Hostname or IP to which is to be joined to
        /// </summary>
        public string AuthorizerHostname
        {
            get
            {
                return authorizerHostname;
            }
            set
            {
                // While the stored value is null or empty, any assignment is stored and raises a
                // notification, even if it is the same value.
                if (string.IsNullOrEmpty(this.authorizerHostname) || !authorizerHostname.Equals(value, StringComparison.CurrentCulture))
                {
                    authorizerHostname = value;
                    InvokePropertyChanged("AuthorizerHostname");
                }
            }
        }

        /// <summary>
        /// Authrization code to be used for joiing
        /// </summary>
        public string AuthorizationPasscode
        {
            get
            {
                return authorizationPasscode;
            }
            set
            {
                // Same rule as the hostname: an empty stored code lets every assignment through
                // with a notification.
                if (string.IsNullOrEmpty(this.authorizationPasscode) || !authorizationPasscode.Equals(value, StringComparison.CurrentCulture))
                {
                    authorizationPasscode = value;
                    InvokePropertyChanged("AuthorizationPasscode");
                }
            }
        }

        /// <summary>
        /// Joiing Progress event message
        /// </summary>
        public string EventMessage
        {
            get
            {
                return eventMessage;
            }
            set
            {
                if (string.IsNullOrEmpty(this.eventMessage) || !this.eventMessage.Equals(value, StringComparison.CurrentCulture))
                {
                    eventMessage = Resources.JoiningInProgress_Msg;
                    Logger.TraceInfo("Joining process status: {0}", value);
                    InvokePropertyChanged("EventMessage");                    
                }
            }
        }

        public ClusterAddController Controller { get; set; }

        /// <summary>
        /// Is Joining started or not
        /// </summary>
        public bool IsInProgress
        {
            get
            {
                return isInProgress;
            }
            set
            {
                if (isInProgress != value)
                {
                    // Moving into progress clears the busy state and enables Cancel; moving out of
                    // progress leaves both as they are.
                    if (value)
                    {
                        IsBusy = false;
                        SetCancelButtonEnabled(true);
                    }
                    isInProgress = value;
                    InvokePropertyChanged("IsInProgress");
                }
            }
        }

        /// <summary>
        /// Controller dispatcher
        /// </summary>
        public override Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Propagation progress detail view model
        /// </summary>
        public PropagationProgressViewModel PropagationProgressDetails { get; private set; }
        #endregion

        #region Public Methods
        public void SetCancelButtonEnabled(bool isEnabled)
        {
            CancelButtonEnabled = isEnabled;
        }
        #endregion

		#region Private Methods
		/// <summary>
		/// Cancel is forwarded to the controller, which must already be set.
		/// </summary>
		protected override void CancelInternal()
		{
            Controller.StopJoinService();
		}

        /// <summary>
        /// Nothing is saved because the join itself happens in the background worker.
        /// </summary>
        protected override void SaveChangesInternal()
        {
        }
		#endregion

        /// <summary>
        /// DoAddClusterMember runs on a worker thread. An exception from it does not escape; it
        /// shows up as the Error of the completion arguments in AddCompleted.
        /// </summary>
        private void StartAdd()
        {
            Logger.TraceInfo("AddClusterMemberViewModel.StartAdd");

            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => Controller.DoAddClusterMember();
            worker.RunWorkerCompleted += this.AddCompleted;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// There are three outcomes. A successful join with no worker error and no propagation
        /// error gives the success icon. A successful join with either error gives a warning. Any
        /// other join status gives the error icon with the controller's message.
        /// </summary>
        private void AddCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger.TraceInfo("AddClusterMemberViewModel.AddCompleted");

            IsInProgress = false;
            IsCompleted = true;
            OkButtonEnabled = true;
            Title = null;
            Description = null;
            ShowHeaderContent = false;
            IsInProgress = false;
            if (Controller.JoinStatus.Status == ClusterJoinStatus.Success)
            {
                CompletedTitle = string.Format(Resources.AddClusterMemberDialog_AddSuccessful, Controller.JoinStatus.RemoteServer);
                // A successful join whose propagation failed or whose worker threw is still
                // reported as added, with a warning message.
                if (e.Error != null || PropagationProgressDetails.IsErrored)
                {
                    CompletedIcon = Icon.Warning;
                    CompletedMessage = Resources.AddClusterMemberDialog_PropagationFailed;
                }
                else
                {
                    CompletedIcon = Icon.Success;
                    CompletedMessage = null;
                }
            }
            else
            {
                CompletedIcon = Icon.Error;
                CompletedTitle = Resources.AddClusterMemberDialog_Failure_Title;
                // An empty status message from the controller falls back to the generic failure
                // text.
                CompletedMessage = string.IsNullOrEmpty(Controller.JoinStatus.StatusMessage) ? Resources.AddClusterMemberDialog_Failure_Message : Controller.JoinStatus.StatusMessage;
            }
        }

        /// <summary>
        /// Any property change on the details model, not only the percent, copies its current
        /// percent into this dialog.
        /// </summary>
        private void OnPropagationProgressDetailsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProgressPercent = PropagationProgressDetails.ProgressPercent;
            Logger.TraceInfo("AddClusterMemberViewModel.OnPropagationProgressDetailsPropertyChanged: {0}", ProgressPercent);
        }

        private string authorizerHostname;
        private string authorizationPasscode;
        private string eventMessage;
        private bool isInProgress;
    }
}
