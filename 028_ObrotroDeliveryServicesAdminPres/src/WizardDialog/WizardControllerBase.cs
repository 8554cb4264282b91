using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Presentation.Model;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// Base class for wizard controllers.
    /// </summary>
    public class WizardControllerBase
    {
        /// <summary>
        /// This guards Initialize so ScopeNode and InitializeController are set only on the first
        /// ShowWizard call on this instance.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Gets or sets the message box provider. This can be used for mocking the message box.
        /// </summary>
        public IMessageBoxProvider MessageBoxProvider { get; set; }

        /// <summary>
        /// Gets the WizardControl.
        /// </summary>
        protected WizardDialogControl Wizard { get; private set; }

        /// <summary>
        /// Gets the ScopeNode for this controller.
        /// </summary>
        protected ScopeNodeBase ScopeNode { get; private set; }

        /// <summary>
        /// Gets the ViewModel for this controler.
        /// </summary>
        public WizardViewModelBase ViewModel { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardControllerBase"/> class.
        /// </summary>
        protected WizardControllerBase()
        {
            MessageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
            isInitialized = false;
        }

        /// <summary>
        /// Initializes the controller.
        /// </summary>
        /// <param name="scopeNode">Current scope node.</param>
        private void Initialize(ScopeNodeBase scopeNode)
        {
            // Later calls keep the first scope node even when a different one is passed.
            if (!isInitialized)
            {
                ScopeNode = scopeNode;
                InitializeController();
                isInitialized = true;
            }
        }

        /// <summary>
        /// Can be overriden to initialize the controller.
        /// </summary>
        protected virtual void InitializeController()
        {
            // no special initialization
        }

        /// <summary>
        /// Can be overriden to initialize the current wizard.
        /// This is called before InitializeWizardPages.
        /// </summary>
        protected virtual void InitializeWizard()
        {
            // no special initialization
        }

        /// <summary>
        /// Can be overriden to provide the wizard contnent pages.
        /// </summary>
        /// <returns>List of WizardPages.</returns>
        protected virtual IList<WizardPageBase> GetContentPages()
        {
            // Null is handled like an empty list, but only a non-null empty list makes
            // AddCreatingPage throw.
            return null;
        }

        /// <summary>
        /// Can be overriden to return a custom review page.
        /// </summary>
        /// <returns>The WizardPage used as review page. May be null.</returns>
        protected virtual WizardPageReviewSettings GetReviewPage()
        {
            return null;
        }

        /// <summary>
        /// Should be overriden to return the creating page.
        /// </summary>
        /// <returns>Returns the creating page used by the wizard.</returns>
        protected virtual WizardPageCreating GetCreatingPage()
        {
            // A null result with an empty content page list makes page population throw.
            return null;
        }

        /// <summary>
        /// Can be overriden to return a Summary wizardpage.
        /// </summary>
        /// <returns>The summary page.</returns>
        protected virtual WizardPageSummary GetSummaryPage()
        {
            return null;
        }

        /// <summary>
        /// Can be overriden to return a custom error page.
        /// If no error view model is returned, no error page is added.
        /// </summary>
        /// <returns>An error viewmodel instance or null.</returns>
        protected virtual ErrorViewModel GetErrorViewModel()
        {
            return null;
        }

        /// <summary>
        /// Shows the configuration wizard page.
        /// </summary>
        /// <param name="scopeNode">The current node.</param>
        /// <param name="caption">Caption of the wizard.</param>
        /// <returns>The dialog result of the wizard.</returns>
        public DialogResult ShowWizard(ScopeNodeBase scopeNode, string caption)
        {
            // The wizard is displayed either
            //   1) from the snap-in console when no modal window is open
            //   2) or modal to the currently open modal window
            Logger.TraceInfo("WizardControllerBase.ShowWizard");
            // This stays Cancel if anything throws before the dialog returns.
            var result = DialogResult.Cancel;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                Cursor.Current = Cursors.WaitCursor;

                Initialize(scopeNode);
                InitializeWizard();

                using (var company = new WizardDialogHost())
                {
                    try
                    {
                        // This is read before the wizard registers itself, so it is the window
                        // that was modal before. Null means nothing modal is open and the console
                        // hosts the dialog.
                        Form modalWindowsHost = ScopeNodeBase.ParentModalWindow;
                        // Registering lets a wizard opened from this one become modal to it. The
                        // finally block unregisters it even if population or Start throws.
                        ScopeNodeBase.AddModalWindow(company);
                        company.FormCaption = caption;

                        Wizard = company.WizardDialog;
                        PopulateWizardPages();

                        Wizard.Start();

                        Cursor.Current = Cursors.Default;
                        Cursor.Current = Cursors.Default;

                        if (modalWindowsHost == null)
                        {
                            Logger.TraceInfo("WizardControllerBase.ShowWizard: Showing wizard from SnapIn");
                            result = scopeNode.SnapIn.Console.ShowDialog(company);
                        }
                        else
                        {
                            Logger.TraceInfo("WizardControllerBase.ShowWizard: Showing wizard from {0}", modalWindowsHost.Text);

                            WizardDialogHost parentDialogHost = modalWindowsHost as WizardDialogHost;
                            if (parentDialogHost != null)
                            {
                                // Relative placement applies only when the parent is another
                                // wizard host.
                                company.SetStartPositionRelativeTo(parentDialogHost);
                            }

                            result = company.ShowDialog(modalWindowsHost);
                        }
                    }
                    finally
                    {
                        ScopeNodeBase.RemoveModalWindow(company);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from initialization, page population (including the missing-page
                // checks) and the dialog are shown in a message box, not rethrown. The result
                // stays Cancel.
                Logger.TraceException(ex, "WizardControllerBase.ShowWizard");
                var message = string.Format(Resources.WizardDialogError_An_error_occured, caption);
                MessageBoxProvider.ShowError(message, ex, scopeNode.SnapIn);
            }
            finally
            {
                // TearDown runs on both success and failure. ViewModel is set by derived classes
                // and may still be null here.
                if (ViewModel != null)
                {
                    ViewModel.TearDown();
                }
            }

            return result;
        }

        /// <summary>
        /// Pages are added in wizard order: content pages, review, creating, summary, then error.
        /// </summary>
        private void PopulateWizardPages()
        {
            Logger.TraceInfo("PopulateWizardPages called.");

            // add content pages
            var contentPages = GetContentPages();

            Logger.TraceInfo("Adding ContentPages.");
            if ((contentPages != null) && (contentPages.Count > 0))
            {
                foreach (WizardPageBase page in contentPages)
                {
                    Wizard.AddPage(page);
                }

                // hide back on the first real page. This is because the first page is often a dud page.
                var firstPage = contentPages.FirstOrDefault(page => !(page is WizardPageDummy));
                // Dummy pages are skipped. If every content page is a dummy, Back stays as it was.
                if (firstPage != null)
                {
                    var pageViewModel = firstPage.DataContext as WizardPageViewModelBase;
                    if (pageViewModel != null)
                    {
                        pageViewModel.ShowBack = false;
                    }
                }
            }

            Logger.TraceInfo("ContentPages added.");

            // add review page
            var reviewPage = AddReviewPage(contentPages);

            // review page may not be returned
            var showBackOnSummaryPage = true;

            // This stays null when a review page exists, so the creating page then keeps CanCreate
            // true and Back shown.
            WizardPageBase lastContentPage = null;

            // only use the last content page if there is no review page
            if ((reviewPage == null) && (contentPages != null) && (contentPages.Count > 0))
            {
                // This is the last non-dummy content page, and its ShowBack decides Back on the
                // creating and summary pages. With pages [A, B, Dummy] it is B at index 1, not the
                // last index 2.
                lastContentPage = contentPages.LastOrDefault(page => !(page is WizardPageDummy));
                if (lastContentPage != null)
                {
                    var viewModel = lastContentPage.DataContext as WizardPageViewModelBase;
                    if (viewModel != null)
                    {
                        showBackOnSummaryPage = viewModel.ShowBack;
                    }
                }
            }

            // add creating page
            AddCreatingPage(contentPages, lastContentPage, showBackOnSummaryPage);

            // add summary page
            AddSummaryPage(showBackOnSummaryPage);

            // inject an error page at the end never show back on error page.
            AddErrorPage();
        }

        private WizardPageReviewSettings AddReviewPage(IList<WizardPageBase> contentPages)
        {
            Logger.TraceInfo("Adding ReviewPage.");

            // add review page
            var reviewPage = GetReviewPage();
            if (reviewPage != null)
            {
                Wizard.AddPage(reviewPage);
            }
            else if ((contentPages != null) && (contentPages.Count > 0))
            {
                // Without a review page, the very last content page gets CanCreate, dummy or not.
                var lastPage = contentPages[contentPages.Count - 1].DataContext as WizardPageViewModelBase;
                if (lastPage != null)
                {
                    lastPage.CanCreate = true;
                }
            }

            Logger.TraceInfo("ReviewPage added.");
            return reviewPage;
        }

        private void AddCreatingPage(IList<WizardPageBase> contentPages, WizardPageBase lastContentPage, bool showBack)
        {
            Logger.TraceInfo("Adding CreatingPage.");
            WizardPageCreating createPage = GetCreatingPage();

            if (createPage != null)
            {
                Logger.TraceInfo("CreatingPage is of type: {0}", createPage.GetType().ToString());
                var viewModel = createPage.DataContext as WizardPageViewModelBase;

                if (viewModel != null)
                {
                    viewModel.ShowBack = showBack;

                    // CanCreate is false only when dummy pages follow the last real page. With [A,
                    // B, Dummy] the index of B is 1 and Count - 1 is 2, so the creating page
                    // cannot create.
                    var canCreate = true;
                    if (lastContentPage != null)
                    {
                        var index = contentPages.IndexOf(lastContentPage);
                        canCreate = index == (contentPages.Count - 1);
                    }

                    viewModel.CanCreate = canCreate;
                }

                Wizard.AddPage(createPage);
            }
            else if ((contentPages != null) && (contentPages.Count <= 0))
            {
                Logger.TraceError("WizardControllerBase: No creating page returned in PopulateWizardPages");
                throw new Exception(Resources.WizardController_No_creating_page_error);
            }

            Logger.TraceInfo("CreatingPage added.");
        }

        private void AddSummaryPage(bool showBack)
        {
            Logger.TraceInfo("Adding SummaryPage.");

            // add summary page
            WizardPageSummary summaryPage = GetSummaryPage();
            if (summaryPage != null)
            {
                var viewModel = summaryPage.DataContext as WizardPageViewModelBase;
                if (viewModel != null)
                {
                    viewModel.ShowBack = showBack;
                }

                Wizard.AddPage(summaryPage);
            }

            Logger.TraceInfo("SummaryPage added.");
        }

        private void AddErrorPage()
        {
            Logger.TraceInfo("Adding ErrorPage.");

            // there is no way to go back from a failure
            // so we inject an error page at the end to help the user out
            ErrorViewModel errorViewModel = GetErrorViewModel();
            if (errorViewModel != null)
            {
                Wizard.AddPage(new WizardPageError(errorViewModel));
            }

            Logger.TraceInfo("ErrorPage added.");

            // at least one page must exist in the wizard
            if ((Wizard.ViewModel.WizardPageList == null) || (Wizard.ViewModel.WizardPageList.Count <= 0))
            {
                Logger.TraceError("WizardControllerBase: No Wizard page is defined");
                throw new Exception(Resources.WizardController_No_wizard_page_error);
            }
        }
    }
}
