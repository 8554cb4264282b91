/*
 * Code-behind that loads this wizard page's XAML, passes PageId to the base constructor, and can
 * take a review-settings view model as its DataContext.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// Interaction logic for WizardPageReviewSettings.xaml
    /// </summary>
    public partial class WizardPageReviewSettings
    {
        public const string PageId = "ReviewSettingsPage";

        public WizardPageReviewSettings() : base(PageId)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes the base type, so any derived view model can be supplied, and chains to this() so
        /// the XAML is built first.
        /// </summary>
        public WizardPageReviewSettings(ReviewSettingsViewModelBase viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}
