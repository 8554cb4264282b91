/*
 * Code-behind of the manage-appliances dialog, typed on ManageClusterNodesViewModel. It loads its
 * markup, then calls the base dialog's InitializeViewModel.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views
{
    /// <summary>
    /// The manage-appliances dialog.
    /// </summary>
    public partial class ManageClusterNodes : MMCOkCancelDialog<ManageClusterNodesViewModel>
    {
        public ManageClusterNodes()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }
    }
}
