using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels
{
    /// <summary>
    /// Owns the ordered page list, the step headers and the button commands, and raises Navigate,
    /// Finish and Cancel for the hosting control to act on. The control reads WizardStep and sets
    /// CurrentWizardPageViewModel.
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Access, ImplicitUseTargetFlags.WithMembers)]
    public class WizardDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// WizardStep indexes this list. Error, creating and summary pages are in it but have no
        /// step header, so an index here does not match an index in wizardPageSteps.
        /// </summary>
        private readonly List<WizardPageBase> wizardPageList;
        private readonly ObservableCollection<WizardPageStep> wizardPageSteps;

        private readonly CancelCommand cancelCommand;
        private readonly CreateCommand createCommand;
        private readonly FinishCommand finishCommand;
        private readonly BackCommand backCommand;
        private readonly NextCommand nextCommand;

        private bool allowCloseFromCurrentPage;
        private bool isBusy;
        /// <summary>
        /// Set by the Next, Create and Back handlers just before Navigate is raised. The
        /// CurrentWizardPageViewModel setter reads it when the old page is left. Completed and
        /// Errored jumps do not touch it, so they keep the direction of the last command.
        /// </summary>
        private bool navigatingForward = true;
        private IWizardViewModel currentWizardPageViewModel;

        public WizardDialogViewModel(IMessageBoxProvider messageBoxProvider)
        {
            cancelCommand = new CancelCommand(this);
            cancelCommand.OnExecuted += CancelCommand_OnExecuted;

            createCommand = new CreateCommand(this, messageBoxProvider);
            createCommand.OnExecuted += NavigateForwardWizardStep;

            finishCommand = new FinishCommand(this);
            finishCommand.OnExecuted += FinishCommand_OnExecuted;

            backCommand = new BackCommand(this);
            backCommand.OnExecuted += NavigateBackwardWizardStep;

            nextCommand = new NextCommand(this, messageBoxProvider);
            nextCommand.OnExecuted += NavigateForwardWizardStep;

            wizardPageList = new List<WizardPageBase>();
            wizardPageSteps = new ObservableCollection<WizardPageStep>();
        }

        public event EventHandler Navigate;
        public event EventHandler Finish;
        public event EventHandler Cancel;

        public List<WizardPageBase> WizardPageList
        {
            get { return wizardPageList; }
        }

        public ObservableCollection<WizardPageStep> WizardPageSteps
        {
            get { return wizardPageSteps; }
        }

        /// <summary>
        /// Add order is page order: WizardStep 0 is the first page added.
        /// </summary>
        public void AddPage(WizardPageBase wizardPage)
        {
            //Do not add a dummy page to the wizard
            if (!(wizardPage is WizardPageDummy))
            {
                WizardPageList.Add(wizardPage);
            }

            // A page whose DataContext is not an IWizardViewModel gets no listener, and its step
            // header is built with null.
            var wizardPageViewModel = wizardPage.DataContext as IWizardViewModel; //Heuristic for wizard pages
            if (wizardPageViewModel != null)
            {
                //If this is a wizard page view model then we listen to when its properties change
                wizardPageViewModel.PropertyChanged += OnPageViewModelPropertyChanged;
            }

            //Special wizard pages that we do not add as steps in the wizard head panel
            if (wizardPage is WizardPageError ||
                wizardPage is WizardPageCreating ||
                wizardPage is WizardPageSummary)
            {
                return;
            }

            WizardPageSteps.Add(new WizardPageStep(wizardPageViewModel));
        }

        private void OnPageViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var pageViewModel = sender as IWizardViewModel;
            // This matches the property name as a string, so renaming the property stops steps
            // from being re-hidden.
            if (e.PropertyName == "WizardPageForwardStepSize")
            {
                //Changed the forward size step of this page, update the state of the skipped wizard pages if any
                HideSkippedPageSteps(pageViewModel);
            }
        }


        public string WizardTitle { get; set; }

        /// <summary>
        /// Contains the cuurent wizard open step
        /// </summary>
        public int WizardStep { get; set; }

        /// <summary>
        /// Contains the current backward step size of the current wizard page
        /// </summary>
        public int WizardBackwardStepSize { get; set; }

        [SuppressMessage("ReSharper", "PossibleInvalidCastExceptionWithAsOperator")]
        public IWizardViewModel CurrentWizardPageViewModel
        {
            get { return currentWizardPageViewModel; }
            set
            {
                // This cast is of the incoming page, not the one being left. On a forward move the
                // incoming page records how far the old page jumped. Back can then return the same
                // distance.
                var currentWizardPageViewModelAsBase = value as WizardPageViewModelBase;
                if (currentWizardPageViewModel != null)
                {
                    currentWizardPageViewModel.Completed -= CurrentWizardPageViewModelCompleted;
                    currentWizardPageViewModel.Errored -= CurrentWizardPageViewModelErrored;
                    currentWizardPageViewModel.PropertyChanged -= CurrentWizardPageViewModelPropertyChanged;
                    // The old page is cleared before the new one is flagged, so at most one page
                    // is current.
                    currentWizardPageViewModel.IsCurrentPage = false;

                    if (navigatingForward)
                    {
                        //We need to update the backward step size of this page in case we go back to it
                        // and set its completed state
                        if (currentWizardPageViewModelAsBase != null)
                        {
                            currentWizardPageViewModelAsBase.WizardPageBackwardStepSize =
                                currentWizardPageViewModel.WizardPageForwardStepSize;
                        }
                        currentWizardPageViewModel.IsCompletedPage = true;
                    }

                    //Update the back step size that will be used to determine the previous wizard step
                    if (currentWizardPageViewModelAsBase != null)
                    {
                        WizardBackwardStepSize = currentWizardPageViewModelAsBase.WizardPageBackwardStepSize;
                    }
                    Logger.TraceInfo(String.Format("Back step size is: {0}", WizardBackwardStepSize));
                }

                currentWizardPageViewModel = value;

                // Every command now acts on the page just shown. When value is null they all get
                // null.
                cancelCommand.CurrentViewModel = currentWizardPageViewModel;
                createCommand.CurrentViewModel = currentWizardPageViewModel;
                finishCommand.CurrentViewModel = currentWizardPageViewModel;
                backCommand.CurrentViewModel = currentWizardPageViewModel;
                nextCommand.CurrentViewModel = currentWizardPageViewModel;

                if (currentWizardPageViewModel != null)
                {
                    currentWizardPageViewModel.Completed += CurrentWizardPageViewModelCompleted;
                    currentWizardPageViewModel.Errored += CurrentWizardPageViewModelErrored;
                    currentWizardPageViewModel.PropertyChanged += CurrentWizardPageViewModelPropertyChanged;
                    // This must come before HideSkippedPageSteps, which finds the current step by
                    // its IsCurrentPage flag.
                    currentWizardPageViewModel.IsCurrentPage = true;

                    //We are going to transition to this page, set the completed state to false 
                    //we will be updated when leave to another page
                    currentWizardPageViewModel.IsCompletedPage = false;

                    //We can now hide possible pages which are skipped by this view model
                    HideSkippedPageSteps(currentWizardPageViewModel);

                    // OnShow runs last, after the handlers are attached, so Completed, Errored or
                    // IsBusy raised from it still reach this dialog.
                    currentWizardPageViewModel.OnShow();
                }
            }
        }

        /// <summary>
        /// Only steps after the current one are changed, and each is set again on every call, so a
        /// step hidden earlier shows again if the size shrinks. Example: current index 1 with
        /// forward size 3 gives last index 4. Steps 2 and 3 are hidden and 4 onward are shown.
        /// Sizes 0 and 1 hide nothing.
        /// </summary>
        private void HideSkippedPageSteps(IWizardViewModel currentPage)
        {
            //Get the index of current page
            WizardPageStep currentPageStep = WizardPageSteps.FirstOrDefault(step => step.IsCurrentPage);
            if (currentPageStep == null)
            {
                // No step is flagged current, for example on error, creating or summary pages,
                // which get no step.
                return;
            }

            int currentPageIndex = WizardPageSteps.IndexOf(currentPageStep);

            //Used to find the last page step which we must show
            int lastPageIndex = currentPageIndex + currentPage.WizardPageForwardStepSize;

            //Walk all the wizard pages after the current page and hide or show if the step is less or equal to the last page index
            //Note that default is forward step size is 0 and thus show the next page in the list
            for (int index = currentPageIndex + 1; index < WizardPageSteps.Count(); index++)
            {
                //Figure out if we must hide the page step
                bool visiblePageStep = index >= lastPageIndex;

                //Update the page step visibility state
                WizardPageSteps[index].IsVisible = visiblePageStep;
            }
        }


        /// <summary>
        /// True to indicate a current operation is in progress, otherwise False.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value twice
                // does not refresh bindings.
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Command for Cancel button
        /// </summary>
        public CancelCommand CancelCommand
        {
            get { return cancelCommand; }
        }

        /// <summary>
        /// Command for Create button
        /// </summary>
        public CreateCommand CreateCommand
        {
            get { return createCommand; }
        }

        /// <summary>
        /// Command for Finish button
        /// </summary>
        public FinishCommand FinishCommand
        {
            get { return finishCommand; }
        }

        /// <summary>
        /// Command for Back button
        /// </summary>
        public BackCommand BackCommand
        {
            get { return backCommand; }
        }

        /// <summary>
        /// Command for Next button
        /// </summary>
        public NextCommand NextCommand
        {
            get { return nextCommand; }
        }

        /// <summary>
        /// The match is ordinal and case-sensitive. It returns -1 when nothing matches, and pages
        /// with a null or empty Id never match.
        /// </summary>
        public int GetPageIndex(string pageId)
        {
            return WizardPageList.FindIndex(page => !string.IsNullOrEmpty(page.Id)
                                                    && page.Id.Equals(pageId, StringComparison.Ordinal));
        }

        /// <summary>
        /// Called when wizard is closing, it is then used to cancel wizard if current wizard page is in an intermediate state (e.g. current page is Creating).
        /// </summary>
        public void OnWizardClosing(object sender, CancelEventArgs e)
        {
            // Closing is vetoed only while a page is shown that can neither cancel nor finish.
            // allowCloseFromCurrentPage is only ever set to true, so once set every later close is
            // allowed.
            if (currentWizardPageViewModel != null &&
                !allowCloseFromCurrentPage && !currentWizardPageViewModel.CanCancel && !currentWizardPageViewModel.CanFinish)
            {
                e.Cancel = true;
            }

        }

        protected void RaiseNavigate()
        {
            EventHandler handler = Navigate;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void RaiseFinish()
        {
            EventHandler handler = Finish;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void CancelCommand_OnExecuted(object sender, EventArgs e)
        {
            EventHandler handler = Cancel;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This raises the same Finish event as RaiseFinish, so the host handles both paths the
        /// same way.
        /// </summary>
        private void FinishCommand_OnExecuted(object sender, EventArgs e)
        {
            EventHandler handler = Finish;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void NavigateForwardWizardStep(object sender, EventArgs e)
        {
            // The flag must be set before the event is raised. The handler switches pages at once
            // and the setter reads the flag.
            navigatingForward = true;
            RaiseNavigate();
        }

        private void NavigateBackwardWizardStep(object sender, EventArgs e)
        {
            navigatingForward = false;
            RaiseNavigate();
        }


        private void CurrentWizardPageViewModelCompleted(object sender, EventArgs e)
        {
            //The wizard is completed (all the steps have been performed, create a new farm, join an existing farm etc);
            //next step is to show the summary page

            int pageIndex = GetPageIndex("SummaryPage");
            // The id must be exactly "SummaryPage". Without it the wizard finishes here, and close
            // is allowed first so OnWizardClosing cannot veto it.
            if (pageIndex < 0)
            {
                //We don't have a summary page; we are finished
                allowCloseFromCurrentPage = true;
                RaiseFinish();
            }
            else
            {
                //We still have a summary page, navigate to it
                WizardStep = pageIndex;
                RaiseNavigate();
            }
        }

        private void CurrentWizardPageViewModelErrored(object sender, WizardErrorEventArgs e)
        {
            //The wizard has encountered an error while completing its operations (creating a new farm, join an existing farm etc)
            //Find the error page index

            int pageIndex = GetPageIndex("ErrorPage");
            // The id must be exactly "ErrorPage".
            if (pageIndex < 0)
            {
                //No error page found; show last wizard page
                WizardStep = WizardPageList.Count - 1;
            }
            else
            {
                //Show the error wizard page
                WizardStep = pageIndex;
            }

            RaiseNavigate();
        }

        private void CurrentWizardPageViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the current page is subscribed, so the dialog's IsBusy mirrors that page alone.
            if (e.PropertyName.Equals("IsBusy"))
            {
                IsBusy = currentWizardPageViewModel.IsBusy;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([Localizable(false)] String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

}
