/*
 * Runs a cluster configuration propagation inside a progress message box and reports the outcome.
 * Initialize, started by the dialog's Loaded event, links the ClusterPropagateController to
 * PropagationProgressDetails, locks the buttons, and starts a BackgroundWorker that calls
 * DoPropagateConfiguration. Progress flows back through the details object, whose property changes
 * are copied into ProgressPercent. When the worker completes, it sets the final icon, title and
 * message. Controller must be assigned before Initialize runs.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

#endregion

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.PropagateConfiguration
{
    /// <summary>
    ///   Model to be used for propagate configuration dialog
    /// </summary>
    public class PropagateConfigurationViewModel : ProgressMessageBoxViewModel, IPropagationProgressDetails
    {
        public PropagateConfigurationViewModel(IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
            WindowTitle = Properties.Resources.PropagateChanges_Dialog_Title;

            SuccessTitle = Properties.Resources.PropagateConfigurationDialog_PropagateSuccessful;

            PropagationProgressDetails = new PropagationProgressViewModel
                                             {
                                                 ShowColumnTitles = true
                                             };
            // Any property change on the details, not only the percentage, copies ProgressPercent
            // again, which keeps the base progress display in step with the controller.
            PropagationProgressDetails.PropertyChanged += OnPropagationProgressDetailsPropertyChanged;

            ShowHeaderContent = false;
            ShowFooterContent = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Controller must already be set here. It reports progress into the same details
            // object that this view model listens to.
            Controller.ProgressViewModel = PropagationProgressDetails;

            ShowFooterContent = true;
            // Cancel is hidden and OK stays disabled until PropagationCompleted, so the dialog
            // cannot be accepted while the run is in progress.
            CancelButtonVisibility = Visibility.Collapsed; // Can't cancel this dialog
            OkButtonEnabled = false;

            if (Dispatcher != null)
            {
                // Invoke is synchronous, so StartPropagate has run on the dispatcher thread before
                // Initialize returns. Without a dispatcher it runs on the caller's thread.
                Dispatcher.Invoke(new Action(StartPropagate));
            }
            else
            {
                StartPropagate();
            }
        }

        public ClusterPropagateController Controller { get; set; }

        public PropagationProgressViewModel PropagationProgressDetails { get; private set; }

        public override Dispatcher Dispatcher { get; set; }

        public string SuccessTitle { get; set; }

        private void StartPropagate()
        {
            Logger.TraceInfo("PropagateConfigurationViewModel.StartPropagate");

            IsBusy = false;
            InProgress = true;

            var backgroundWorker = new BackgroundWorker();
            // DoPropagateConfiguration runs on a thread-pool thread. An exception thrown there
            // surfaces as e.Error in PropagationCompleted rather than at this point.
            backgroundWorker.DoWork += (sender, e) => { Controller.DoPropagateConfiguration(); };
            // RunWorkerAsync is called on the dispatcher thread when one is set, so the completed
            // handler is raised back on that thread, where the bound properties can be changed.
            backgroundWorker.RunWorkerCompleted += PropagationCompleted;
            backgroundWorker.RunWorkerAsync();
        }

        private void PropagationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsCompleted = true;
            OkButtonEnabled = true;
            Title = null;

            // The outcome shown depends on the worker's error and on IsErrored in the progress details.
            if (e.Error != null || PropagationProgressDetails.IsErrored)
            {
                // Failure covers both a thrown exception and errors that the controller only
                // recorded in the progress details without throwing.
                CompletedIcon = Icon.Error;
                CompletedTitle = Properties.Resources.PropagateConfigurationDialog_Failure_Title;
                CompletedMessage = Properties.Resources.PropagateConfigurationDialog_Failure_Message;
            }
            else
            {
                // On success, only the icon and SuccessTitle are set; CompletedMessage is not.
                CompletedIcon = Icon.Success;
                CompletedTitle = SuccessTitle;
            }
        }

        private void OnPropagationProgressDetailsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ProgressPercent = PropagationProgressDetails.ProgressPercent;
        }
    }
}
