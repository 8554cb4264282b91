/*
 * Command that removes the selected domain from both parallel lists of the domains form directly,
 * with no dialog.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System.Windows;
using Application = System.Windows.Application;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains.Commands
{
    public class RemoveDomainCommand: RemoveCommand<string>
    {
        public RemoveDomainCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("RemoveDomainCommand.Execute");

            var swViewModel = (DomainsFormViewModel)ViewModel;
            // Checked before removal, because the entry is gone afterwards.
            var wasDefault = swViewModel.SelectedItem == swViewModel.DefaultDomain;
            var selectedIndex = swViewModel.Items.IndexOf(ViewModel.SelectedItem);

            swViewModel.Items.RemoveAt(selectedIndex);
            swViewModel.DefaultDomainChoices.RemoveAt(selectedIndex);
            if (wasDefault)
            {
                // When the default was removed, the first remaining choice becomes the default, or
                // null if none remain. For example, removing the default a.com from a.com, b.com
                // makes b.com the default.
                swViewModel.DefaultDomain = swViewModel.DefaultDomainChoices.Count > 0 ? swViewModel.DefaultDomainChoices[0] : null;
            }
        }
    }
}
