/*
 * Code-behind for the legacy support OK/Cancel dialog: the constructor first builds the elements
 * declared in the XAML, then calls the base dialog's view model setup.
 */
namespace Obrotro.DeliveryServices.Admin.LegacySupportViewExtension.Dialogs
{
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

    /// <summary>
    /// Interaction logic for EnableLegacySupportControl.xaml
    /// </summary>
    public partial class EnableLegacySupportControl : MMCOkCancelDialog<EnableLegacySupportViewModel>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EnableLegacySupportControl()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
