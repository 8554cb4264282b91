/*
 * Opens the same farm dialog as the add command, loaded with the selected delivery controller in
 * editable, non-adding mode. It runs only when the list is editable and a controller is selected.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    public class EditDeliveryControllerCommand : CommandBase<DeliveryControllersViewModel>
    {
        public EditDeliveryControllerCommand(DeliveryControllersViewModel viewModel)
            : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return (!ViewModel.IsReadOnly && ViewModel.SelectedDeliveryController != null);
        }

        /// <summary>
        /// CanExecute requires a selection, so SelectedDeliveryController is non-null here when
        /// callers check CanExecute first.
        /// </summary>
        public override void Execute(object parameter)
        {
            using (var dialog = new Presentation.Dialogs.MMCDialogHost<EditServerFarmFormControl, EditServerFarmViewModel>())
            {
                dialog.ViewModel.SetFarms(ViewModel.DeliveryControllers, ViewModel.SelectedDeliveryController.Name);
                dialog.ViewModel.Farm = ViewModel.SelectedDeliveryController;
                dialog.ViewModel.IsReadOnly = false;
                dialog.ViewModel.IsAdding = false;
                dialog.ViewModel.WindowTitle = Resources.ManageServerFarms_EditDialogTitle;
                // The dialog result is ignored, and nothing is added to the list or reselected
                // here.
                dialog.ShowDialog();
            }
        }
    }
}
