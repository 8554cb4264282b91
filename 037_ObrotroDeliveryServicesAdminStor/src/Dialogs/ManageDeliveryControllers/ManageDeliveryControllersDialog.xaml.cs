/*
 * Code-behind for the delivery-controller management dialog: the constructor loads the XAML
 * content before calling the base dialog's InitializeViewModel for
 * ManageDeliveryControllersDialogViewModel.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageDeliveryControllers
{
    using Presentation.Dialogs;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ManageDeliveryControllersDialog : MMCOkCancelDialog<ManageDeliveryControllersDialogViewModel>
    {
        public ManageDeliveryControllersDialog()
        {
            this.InitializeComponent();

            this.InitializeViewModel();
        }
    }
}
