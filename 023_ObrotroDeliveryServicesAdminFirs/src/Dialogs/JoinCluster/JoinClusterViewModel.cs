using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.ClusterService.Contract;

using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Dialogs.JoinCluster
{
    /// <summary>
    /// ViewModel for <see cref="JoinClusterDialog"/>.
    /// </summary>
    public class JoinClusterViewModel : ProgressMessageBoxViewModel
    {
        #region Fields and Properties

        private string authorizerHostname;
        private string authorizationPasscode;

        private bool started;

        /// <summary>
        /// Gets or sets the controller object that handles join cluster operation.
        /// </summary>
        /// <value>The controller.</value>
        public ClusterJoinController Controller { get; set; }

        /// <summary>
        /// Gets or sets the authorizer hostname.
        /// </summary>
        /// <value>The authorizer hostname.</value>
        public String AuthorizerHostname
        {
            get { return authorizerHostname; }
            set
            {
                // The check compares against the stored value, so when the field is null or empty
                // every assignment is accepted and raises a change, even a repeat of the same
                // value.
                if (String.IsNullOrEmpty(authorizerHostname) || !authorizerHostname.Equals(value, StringComparison.CurrentCulture))
                {
                    authorizerHostname = value;
                    InvokePropertyChanged("AuthorizerHostname");
                }
            }
        }

        /// <summary>
        /// Gets or sets the authorization passcode.
        /// </summary>
        /// <value>The authorization passcode.</value>
        public String AuthorizationPasscode
        {
            get { return authorizationPasscode; }
            set
            {
                // Same rule as the hostname: an empty stored passcode always takes the new value
                // and raises a change.
                if (String.IsNullOrEmpty(authorizationPasscode) || !authorizationPasscode.Equals(value, StringComparison.CurrentCulture))
                {
                    authorizationPasscode = value;
                    InvokePropertyChanged("AuthorizationPasscode");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is busy.
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        public new bool IsBusy
        {
            get
            {
                return base.IsBusy;
            }
            set
            {
                base.IsBusy = value;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="JoinClusterViewModel"/> class.
        /// </summary>
        /// <param name="messageBoxProvider">The message box provider.</param>
        public JoinClusterViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            Logger.TraceInfo("JoinClusterViewModel.ctor: Initializing");

            Title = Resources.JoinExistingCluster_Dialog_TitleText;
            Description = Resources.JoinExistingCluster_Dialog_DescriptionText;
            OkText = Resources.JoinExistingCluster_Dialog_OkBtntext;
            InfoMessageText = String.Empty;
            InfoMessageIcon = Icon.Error;
        }

        /// <summary>
        /// Initializes this view model.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The controller is given a back-reference to this view model; Controller must be set
            // before Initialize runs.
            Controller.ViewModel = this;
            ShowHeaderContent = true;
            IsBusy = false;
        }

        /// <summary>
        /// Called when values need to be validated.
        /// </summary>
        protected override void ValidateInternal()
        {
            // Once the join has started, validation must pass unconditionally so the Ok button
            // acts as a close button and does not start a second join.
            if (started)
            {
                IsValid = true;
                return;
            }
           
            IsValid = false;
            // Uri.CheckHostName accepts DNS names and IPv4 or IPv6 addresses; null, empty or
            // malformed input gives Unknown and blocks the join.
            if (Uri.CheckHostName(AuthorizerHostname) == UriHostNameType.Unknown)
            {
                InvalidReason = Resources.Hostname_Invalid_Entry_Prompt;
                return;
            }

            // The passcode must be exactly eight characters; for example, "ABCD1234" passes, while
            // seven or nine characters fail. Only the length is checked here.
            if (String.IsNullOrEmpty(authorizationPasscode) || authorizationPasscode.Length != 8)
            {
                InvalidReason = Resources.Passcode_Invalid_Entry_Prompt;
                return;
            }
            InvalidReason = String.Empty;

            // Validation doubles as the trigger: a valid entry starts the join at once instead of
            // closing the dialog.
            StartJoin();
        }

        /// <summary>
        /// Called when after dialog box is dismissed after successful validation.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            // do nothing
        }

        /// <summary>
        /// Kicks off the join cluster process
        /// </summary>
        private void StartJoin()
        {
            Logger.TraceInfo("JoinClusterViewModel.StartJoin");

            // The flag is set before the worker starts so that the next validation pass succeeds
            // without re-checking input.
            OkButtonEnabled = false;
            started = true;

            // do the join on a background thread so that the dialog box can display busy messages
            BackgroundWorker worker = new BackgroundWorker();
            // Controller must already be assigned, which Initialize and the node set up; its
            // JoinResponse is read afterwards in JoinCompleted.
            worker.DoWork += (sender, e) => Controller.DoJoinCluster(AuthorizerHostname, AuthorizationPasscode);
            worker.RunWorkerCompleted += JoinCompleted;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Join has completed.  Check the status and close the dialog box
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void JoinCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger.TraceInfo("JoinClusterViewModel.JoinCompleted: Status = {0}",Controller.JoinResponse.Status);
            // Bad connection details close the dialog with OK so the node can reopen a fresh one
            // that carries the message and hostname.
            if(Controller.JoinResponse.Status == ClusterJoinStatus.AuthPasscodeMismatch)
            {
                // ok was pressed because UI will already be refreshed when this code was called
                if(Dispatcher != null)
                    Dispatcher.Invoke(() => OkCommand.Execute(null));

                else
                    OkCommand.Execute(null);
            }
            else
            {
                // Any other status turns the dialog into a result page that stays open until the
                // user presses OK.
                Title = null;
                Description = null;
                ShowHeaderContent = false;

                // switch the behavior of the Ok button to become a close button
                OkText = Obrotro.DeliveryServices.Admin.Presentation.Properties.Resources.OkCancelViewModel_OkCancelViewModel_OK;
                IsBusy = false;
                IsValid = true;
                IsCompleted = true;

                OkButtonEnabled = true;

                if (Controller.JoinResponse.Status == ClusterJoinStatus.Success)
                {
                    CompletedTitle = Resources.JoinExistingClusterDialog_CompletedTitle;

                    // Joined but config download failed is still a join, so it keeps the success
                    // title and only changes the icon and message.
                    if (!Controller.ReceiveConfigurationErrored)
                    {
                        var utilitiesBL = IoC.Resolve<IUtilitiesBL>();
                        var serverInfo = utilitiesBL.LocalServer;

                        CompletedIcon = Icon.Information;
                        CompletedMessage = string.Format(
                            Resources.JoinExistingClusterDialog_CompletedMessage,
                            serverInfo.MachineName);
                    }
                    else
                    {
                        CompletedIcon = Icon.Warning;
                        CompletedMessage = Resources.JoinExistingClusterDialog_ConfigDownloadFailed;
                    }
                }
                else
                {
                    CompletedTitle = Resources.JoinCluster_ErrorDialog_HeaderText;
                    CompletedMessage = Controller.JoinResponse.StatusMessage;
                    CompletedIcon = Icon.Error;
                }
            }
        }

    }
}
