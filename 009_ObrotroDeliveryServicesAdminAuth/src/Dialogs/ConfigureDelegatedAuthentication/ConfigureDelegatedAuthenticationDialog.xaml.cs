/*
 * Code-behind for the OK/Cancel dialog that edits ConfigureDelegatedAuthenticationViewModel
 * through the shared MMC dialog base.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Dialogs.ConfigureDelegatedAuthentication
{
    /// <summary>
    /// Interaction logic for ConfigureDelegatedAuthenticationDialog.xaml
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public partial class ConfigureDelegatedAuthenticationDialog : MMCOkCancelDialog<ConfigureDelegatedAuthenticationViewModel>
    {
        public ConfigureDelegatedAuthenticationDialog()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the XAML content already exists when the
            // inherited view-model setup runs.
            InitializeViewModel();
        }
    }
}
