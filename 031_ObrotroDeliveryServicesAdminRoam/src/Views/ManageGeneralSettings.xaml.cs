using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// Interaction logic for ManageGeneralSettings.xaml
    /// </summary>
    public partial class ManageGeneralSettings : MMCOkCancelDialog<ManageGeneralSettingsViewModel>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ManageGeneralSettings class.
        /// </summary>
        public ManageGeneralSettings()
        {
            // Runs first so the XAML content, including GeneralSettingsControl, exists before the
            // view model is initialized.
            this.InitializeComponent();

            this.InitializeViewModel();
        }
        #endregion
    }
}
