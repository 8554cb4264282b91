using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// The confirmation before a gateway that services still use is removed, listing those services.
    /// </summary>
    public partial class ConfirmDeleteGatewayInUse : MMCOkCancelDialog<ConfirmDeleteGatewayViewModel>
    {
        public ConfirmDeleteGatewayInUse()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }
    }
}
