/*
 * Renames the selected server in the farm list. Execute opens a modal edit dialog whose view model
 * starts from the list's current selection, and on OK writes the edited name back at the same
 * position.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using AddEditServerDialog = Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs.AddEditServerDialog;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class EditServerCommand : EditCommandBase<string>
    {
        public EditServerCommand(ConfigureXmlServiceFarmViewModel viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            // No ServerName is set here, so the dialog keeps the selected name that the
            // ServersViewModel setter copied in. In Edit mode that unchanged name passes the
            // duplicate check.
            using (var dialog = new Presentation.Dialogs.MMCDialogHost<AddEditServerDialog, AddEditServerDialogViewModel>()
            {
                ViewModel =
                {
                    WindowTitle = Resources.EditServerCommand_Execute_Edit_Server,
                    ViewModelMode = AddEditServerDialogViewModel.Mode.Edit,
                    ServersViewModel = ViewModel,
                }
            })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Finds the position of the current selection so the replacement keeps the
                    // server's place in the ordered list.
                    var selectedIndex = ViewModel.Items.IndexOf(ViewModel.SelectedItem);
                    ViewModel.Items[selectedIndex] = dialog.ViewModel.ServerName;
                    // Re-selects by reading back the replaced entry, so the selection follows the
                    // renamed server rather than the old name, which is no longer in the list.
                    ViewModel.SelectedItem = ViewModel.Items[selectedIndex];
                }
            }
        }
    }
}
