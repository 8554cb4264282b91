/*
 * Removes the view model's selected item from its list, and is enabled whenever an item is
 * selected.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList
{
    public class RemoveCommand<T> : AddEditRemoveListCommandBase<T>
    {
        public RemoveCommand(IAddEditRemoveListViewModel<T> viewModel) : base(viewModel)
        {
        }

        public override Boolean CanExecute(Object parameter)
        {
            return this.ViewModel.HasSelectedItem;
        }

        public override void Execute(Object parameter)
        {
            Int32 index = this.ViewModel.Items.IndexOf(this.ViewModel.SelectedItem);
            // A selected item that is not in the list makes Execute return without changing
            // anything, instead of calling RemoveAt with -1.
            if (index < 0)
            {
                return;
            }

            this.ViewModel.Items.RemoveAt(index);
        }
    }
}
