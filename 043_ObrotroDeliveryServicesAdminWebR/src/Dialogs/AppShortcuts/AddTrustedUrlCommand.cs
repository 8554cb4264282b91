/*
 * Adds one trusted URL to a list view model by showing the add/edit dialog inside an MMC dialog
 * host. The dialog's validator receives the list's current items. Only when the user presses OK is
 * the entered URL passed through UrlHelper.StripPath, appended to Items and made the selected
 * item.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;
using System.Windows.Forms;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.AppShortcuts
{
    public class AddTrustedUrlCommand : AddCommandBase<string>
    {
        public AddTrustedUrlCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("AddTrustedUrlCommand.Execute");

            // The using block disposes the host whether the user confirms or cancels.
            using (MMCDialogHost<AddEditTrustedUrlsDialog, AddEditTrustedUrlsViewModel> dialog = new MMCDialogHost<AddEditTrustedUrlsDialog, AddEditTrustedUrlsViewModel>())
            {
                AddEditTrustedUrlsViewModel dialogViewModel = dialog.ViewModel;
                dialogViewModel.WindowTitle = Resources.WebReceiver_AppShortcuts_AddTrustedUrlDialog_WindowTitle;
                // This is the live collection, not a copy, so validation sees the items as they
                // are when the dialog opens.
                dialogViewModel.CurrentTrustedUrlList = base.ViewModel.Items;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Updating the ViewModel.TrustedUrl value only on pressing OK, is what ensures that the location indicator of the control remains unchanged on cancellation   
                    string newUrl = UrlHelper.StripPath(dialogViewModel.TrustedUrl);
                    dialogViewModel.TrustedUrl = newUrl;

                    // Update values
                    base.ViewModel.Items.Add(dialogViewModel.TrustedUrl);
                    base.ViewModel.SelectedItem = dialogViewModel.TrustedUrl;
                }
            }
        }
    }
}
