/*
 * Command that opens the add-domain dialog over the domains form. On OK it appends the entered
 * name to the form's lists and selects it.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System.Windows;
using Application = System.Windows.Application;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains.Commands
{
    public class AddDomainCommand : AddCommandBase<string>
    {
        public AddDomainCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("AddDomainCommand.Execute");

            using (var host = new MMCDialogHost<AddEditDomain, AddEditDomainViewModel>())
            {
                var viewModel = host.ViewModel;
                viewModel.WindowTitle = Properties.Resources.AddDomainCommand_Execute_Add_Domain;
                // The dialog checks for duplicates against this parent's Items, so the parent must
                // be set before ShowDialog.
                viewModel.DomainsViewModel = (DomainsFormViewModel)ViewModel;

                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var parentViewModel = viewModel.DomainsViewModel;

                    parentViewModel.Items.Add(viewModel.DomainName);
                    parentViewModel.SelectedItem = viewModel.DomainName;
                    // Items and DefaultDomainChoices are kept in the same order, so the edit and
                    // remove commands can use one index for both.
                    parentViewModel.DefaultDomainChoices.Add(viewModel.DomainName);

                    // The first domain added becomes the default. For example, adding to an empty
                    // list gives Count 1 and sets DefaultDomain, while a second add leaves the
                    // default unchanged.
                    if (parentViewModel.Items.Count == 1) parentViewModel.DefaultDomain = viewModel.DomainName;
                }
            }
        }
    }
}
