using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// Interaction logic for ManageSecureTicketAuthority.xaml
    /// </summary>
    public partial class ManageSecureTicketAuthority: MMCOkCancelDialog<ManageSecureTicketAuthorityViewModel>
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ManageSecureTicketAuthority class.
        /// </summary>
        public ManageSecureTicketAuthority()
        {
            // Runs first so the XAML content, including STAControl, exists before
            // InitializeViewModel is called; swapping the two calls reverses that order.
            this.InitializeComponent();

            this.InitializeViewModel();
        }
        #endregion
    }
}
