/*
 * Adds a delivery controller to the view model's list through a modal farm dialog. The command is
 * enabled only when the list is editable. It suggests a name, seeds the dialog with the existing
 * controllers, and on OK appends the dialog's farm and selects it.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    public class AddDeliveryControllerCommand : CommandBase<DeliveryControllersViewModel>
    {
        public AddDeliveryControllerCommand(DeliveryControllersViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Needs only an editable list; unlike edit and remove, no selection is required.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return !ViewModel.IsReadOnly;
        }

        public override void Execute(object parameter)
        {
            using (var dialog = new Presentation.Dialogs.MMCDialogHost<EditServerFarmFormControl, EditServerFarmViewModel>())
            {
                string proposedFarmName = ViewModel.SuggestDeliveryControllerName();

                dialog.ViewModel.SetFarms(ViewModel.DeliveryControllers, proposedFarmName);
                dialog.ViewModel.IsAdding = true;
                dialog.ViewModel.WindowTitle = Resources.ManageServerFarms_AddDialogTitle;
                // Only an OK result changes the list; cancelling leaves it untouched, and the
                // using block disposes the dialog either way.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ViewModel.DeliveryControllers.Add(dialog.ViewModel.Farm);
                    ViewModel.SelectedDeliveryController = dialog.ViewModel.Farm;
                }
            }
        }
    }
}
