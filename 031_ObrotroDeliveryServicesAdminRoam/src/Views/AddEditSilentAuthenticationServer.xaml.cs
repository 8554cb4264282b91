using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// The dialog that adds or edits one server address of a gateway's lists (appliances, silent authentication servers, ticket authorities).
    /// </summary>
    public partial class AddEditSilentAuthenticationServer : MMCOkCancelDialog<AddEditSilentAuthenticationServerViewModel>
    {
        public AddEditSilentAuthenticationServer()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }
    }
}
