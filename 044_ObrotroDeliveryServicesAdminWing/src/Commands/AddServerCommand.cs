/*
 * Adds a server to the farm's list. Execute opens a modal add dialog that is bound to the list
 * view model. Only when the user confirms with OK is the entered name appended to Items and made
 * the current selection.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using AddEditServerDialog = Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs.AddEditServerDialog;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class AddServerCommand : AddCommandBase<string>
    {
        public AddServerCommand(ConfigureXmlServiceFarmViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            // ServerName is assigned after ServersViewModel in this initializer because that
            // setter copies the list's current selection into ServerName. Resetting it here makes
            // an add start with an empty box instead of the selected server's name.
            using (var dialog = new Presentation.Dialogs.MMCDialogHost<AddEditServerDialog, AddEditServerDialogViewModel>()
            {
                ViewModel =
                {
                    WindowTitle = Resources.AddServerCommand_Execute_Add_Server,
                    ViewModelMode = AddEditServerDialogViewModel.Mode.Add,
                    ServersViewModel = ViewModel,
                    ServerName = string.Empty
                }
            })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Appending raises the collection's change event, which in
                    // ConfigureXmlServiceFarmViewModel runs validation again.
                    ViewModel.Items.Add(dialog.ViewModel.ServerName);
                    ViewModel.SelectedItem = dialog.ViewModel.ServerName;
                }
            }
        }
    }
}
