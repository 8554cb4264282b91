using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// Gateway General settings
    /// </summary>
    public partial class GeneralSettings : WizardPageBase
    {
        /// <summary>
        /// This is passed to the base class as the page identifier.
        /// </summary>
        public const string PageId = "GatewayGeneralSettingsPage";

    /// <summary>
    /// Initializes a new instance of the GeneralSettings class.
    /// </summary>
        public GeneralSettings()
            :base(GeneralSettings.PageId)
        {
            // This must run before GeneralSettingsControl is used, since it creates that field.
            this.InitializeComponent();
        }

        /// <summary>	
        /// Initializes a new instance of the GeneralSettings class.
        /// </summary>
        /// <param name="viewModel">The <see cref="GeneralSettingsViewModel"/> object.</param>
        public GeneralSettings(GeneralSettingsViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
            // The control is set explicitly so it binds to this model even if it sets its own
            // context. The chained constructor has already created it.
            this.GeneralSettingsControl.DataContext = viewModel;
        }
    }
}
