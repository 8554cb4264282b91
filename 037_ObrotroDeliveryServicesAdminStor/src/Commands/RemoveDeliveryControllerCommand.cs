/*
 * Removes the selected delivery controller and moves the selection to the item now at the same
 * position, so a selection stays while any items remain.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    public class RemoveDeliveryControllerCommand : CommandBase<DeliveryControllersViewModel>
    {
        public RemoveDeliveryControllerCommand(DeliveryControllersViewModel viewModel)
            : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return (!ViewModel.IsReadOnly && ViewModel.SelectedDeliveryController != null);
        }

        public override void Execute(object parameter)
        {
            var selectedIndex = ViewModel.DeliveryControllers.IndexOf(ViewModel.SelectedDeliveryController);
            ViewModel.DeliveryControllers.Remove(ViewModel.SelectedDeliveryController);
            // Clamps to the new last index: removing index 2 of 3 items leaves Count 2, so index 1
            // is selected.
            if (selectedIndex > ViewModel.DeliveryControllers.Count - 1)
            {
                selectedIndex = ViewModel.DeliveryControllers.Count - 1;
            }
            // When the list is now empty the index is -1, so nothing is selected anew.
            if (ViewModel.DeliveryControllers.Count > 0)
            {
                ViewModel.SelectedDeliveryController = ViewModel.DeliveryControllers[selectedIndex];
            }
        }
    }
}
