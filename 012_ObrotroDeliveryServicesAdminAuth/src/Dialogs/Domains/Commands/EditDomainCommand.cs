/*
 * Command that edits the selected domain through the same dialog used for adding, then writes the
 * result back into the form's parallel lists at the selected position.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains.Commands
{
    public class EditDomainCommand : EditCommandBase<string>
    {
        public EditDomainCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("EditDomainCommand.Execute");

            using (var host = new MMCDialogHost<AddEditDomain, AddEditDomainViewModel>())
            {
                var viewModel = host.ViewModel;
                viewModel.WindowTitle = Properties.Resources.EditDomainCommand_Execute_Edit_Domain;
                // Setting InitialValue also copies it into DomainName. It lets the dialog accept
                // an unchanged name as not a duplicate, and switches the caption to the edit text.
                viewModel.InitialValue = base.ViewModel.SelectedItem;
                viewModel.DomainsViewModel = (DomainsFormViewModel)ViewModel;

                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var parentViewModel = viewModel.DomainsViewModel;
                    // Both values are read before the replace, because changing Items and
                    // SelectedItem would lose which entry was the default.
                    var wasDefault = parentViewModel.SelectedItem == parentViewModel.DefaultDomain;
                    var selectedIndex = parentViewModel.Items.IndexOf(parentViewModel.SelectedItem);

                    // The same index is written in Items and DefaultDomainChoices, which keeps the
                    // two lists aligned.
                    parentViewModel.Items[selectedIndex] = viewModel.DomainName;
                    parentViewModel.DefaultDomainChoices[selectedIndex] = viewModel.DomainName;
                    parentViewModel.SelectedItem = parentViewModel.Items[selectedIndex];

                    // If the edited domain was the default, the default follows the new name. For
                    // example, renaming the default a.com to b.com makes b.com the default.
                    if (wasDefault) parentViewModel.DefaultDomain = viewModel.DomainName;
                }
            }
        }
    }
}
