/*
 * Code-behind that loads this wizard page's XAML, passes PageId to the base constructor, and can
 * take a CreatingViewModel as its DataContext.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// Interaction logic for WizardPageCreating.xaml
    /// </summary>
    public partial class WizardPageCreating
    {
        public const string PageId = "CreatingPage";

        public WizardPageCreating() : base(PageId)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so the XAML is built before DataContext is set.
        /// </summary>
        public WizardPageCreating(CreatingViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
