/*
 * Creates a new deployment on a separate thread started when the wizard page is shown. The worker
 * reads the server address and selected IIS site id from the page view model of the shared wizard
 * view model, deploys, and raises completion. On any exception it logs it, writes the title and
 * message into the shared view model's Error, and raises a wizard error carrying the same message.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models
{
    /// <summary>
    /// <see cref="CreatingViewModel"/> for the wizard page for creating a new delivery deployment.
    /// </summary>
    public class FTUWizardCreatingViewModel : CreatingViewModel
    {
        private FTUWizardViewModel FTUViewModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FTUWizardCreatingViewModel"/> class.
        /// </summary>
        /// <param name="model">The FTU Wizard view model.</param>
        public FTUWizardCreatingViewModel(FTUWizardViewModel model)
        {
            FTUViewModel = model;
            base.ProgressText = Resources.CreatingDeploymentPleaseWait_Text;
        }

        /// <summary>
        /// Starts creating a new deployment.
        /// </summary>
        public override void OnShow()
        {
            var threadStart = new ThreadStart(CreateDeployment);
            // A new Thread is a foreground thread by default, so the process stays alive until the
            // deployment finishes.
            Thread thread = new Thread(threadStart)
                                {
                                    Name = "Create new deployment"
                                };
            thread.Start();
        }

        /// <summary>
        /// Creates a new deployment.
        /// </summary>
        private void CreateDeployment()
        {
            try
            {
                // PageViewModel and SelectedIISSite must be set before OnShow; if either is null,
                // the NullReferenceException is caught below and reported as a wizard error.
                var newClusterDeployment = new NewClusterDeployment(FTUViewModel.PageViewModel.ServerAddress,
                                                                    FTUViewModel.PageViewModel.SelectedIISSite.Id);
                newClusterDeployment.Deploy();
                Logger.TraceInfo("FTUWizardCreatingViewModel: Deployment Completed");
                // Reached only when Deploy returns without throwing.
                RaiseCompleted();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, Resources.Deployment_Error_LogText);
                // Error is filled before RaiseError, so it is already set when error handlers run.
                FTUViewModel.Error.ErrorTitle = Resources.Deployment_Error_Title;
                FTUViewModel.Error.ErrorDescription = ex.Message;
                RaiseError(new WizardErrorEventArgs(ex.Message));
            }
        }
    }
}
