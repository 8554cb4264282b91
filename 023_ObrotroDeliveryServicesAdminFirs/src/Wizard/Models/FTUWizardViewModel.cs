using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models
{
    /// <summary>
    /// The view model for the First Time User wizard.
    /// </summary>
    public class FTUWizardViewModel : WizardViewModelBase
    {
        /// <summary>
        /// Property for New Deployment page.
        /// </summary>
        public FTUWizardPageViewModel PageViewModel { get; set; }
    }
}
