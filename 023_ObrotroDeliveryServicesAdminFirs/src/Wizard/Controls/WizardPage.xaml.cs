/*
 * Wizard page registered under the fixed id FirstTimeUsePage; the view-model constructor chains to
 * the default one, so InitializeComponent runs before DataContext is set.
 */
namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Controls
{
    using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

    public partial class WizardPage
    {
        public const string PageId = "FirstTimeUsePage";

        public WizardPage() : base(PageId)
        {
            InitializeComponent();
        }

        public WizardPage(FTUWizardPageViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
