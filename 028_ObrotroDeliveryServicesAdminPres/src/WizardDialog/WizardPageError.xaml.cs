/*
 * Code-behind that loads this wizard page's XAML, passes PageId to the base constructor, and can
 * take an ErrorViewModel as its DataContext.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// Interaction logic for WizardPageError.xaml
    /// </summary>
    public partial class WizardPageError
    {
        public const string PageId = "ErrorPage";

        public WizardPageError() : base(PageId)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so the XAML is built before DataContext is set.
        /// </summary>
        public WizardPageError(ErrorViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
