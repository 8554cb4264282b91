/*
 * Replaces the selected trusted URL in a list view model with an edited one, using the add/edit
 * dialog. The dialog starts with the selected item as both its text and its original value. On OK
 * the old item is removed, and the path-stripped new URL is inserted at the same index and
 * reselected, which keeps the list order.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;
using System.Windows.Forms;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.AppShortcuts
{
    public class EditTrustedUrlCommand : EditCommandBase<string>
    {
        public EditTrustedUrlCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("EditTrustedUrlCommand.Execute");

            using (MMCDialogHost<AddEditTrustedUrlsDialog, AddEditTrustedUrlsViewModel> dialog = new MMCDialogHost<AddEditTrustedUrlsDialog, AddEditTrustedUrlsViewModel>())
            {
                AddEditTrustedUrlsViewModel dialogViewModel = dialog.ViewModel;
                dialogViewModel.WindowTitle = Resources.WebReceiver_AppShortcuts_EditTrustedUrlDialog_WindowTitle;
                dialogViewModel.CurrentTrustedUrlList = base.ViewModel.Items;

                dialogViewModel.TrustedUrl = base.ViewModel.SelectedItem;
                // Setting the original as well lets ValidateInternal accept the entry untouched,
                // once it is trimmed and trailing slashes are removed.
                dialogViewModel.OriginalTrustedUrl = base.ViewModel.SelectedItem;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The index is taken before removal so the replacement lands in the same
                    // place; e.g. editing the second of three items removes index 1 and inserts at
                    // index 1. The selected item must be in Items, otherwise IndexOf gives -1 and
                    // RemoveAt throws.
                    int index = base.ViewModel.Items.IndexOf(base.ViewModel.SelectedItem);
                    base.ViewModel.Items.RemoveAt(index);

                    // Updating the ViewModel.TrustedUrl value only on pressing OK, is what ensures that the location indicator of the control remains unchanged on cancellation
                    string newUrl = UrlHelper.StripPath(dialogViewModel.TrustedUrl);
                    dialogViewModel.TrustedUrl = newUrl;

                    // Update values
                    base.ViewModel.Items.Insert(index, dialogViewModel.TrustedUrl);
                    base.ViewModel.SelectedItem = dialogViewModel.TrustedUrl;
                }
            }
        }
    }
}
