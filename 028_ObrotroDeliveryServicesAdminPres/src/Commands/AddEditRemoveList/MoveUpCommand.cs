/*
 * Moves the selected item one place earlier in the list, mirroring the move-down command.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList
{
    public class MoveUpCommand<T> : AddEditRemoveListCommandBase<T>
    {
        public MoveUpCommand(IAddEditRemoveListViewModel<T> viewModel) : base(viewModel)
        {
        }

        public override Boolean CanExecute(Object parameter)
        {
            if (!this.ViewModel.HasSelectedItem)
            {
                return false;
            }

            Int32 index = this.ViewModel.Items.IndexOf(this.ViewModel.SelectedItem);

            // Index 0, already first, and -1, not in the list, both disable the command.
            return index > 0;
        }

        public override void Execute(Object parameter)
        {
            T selectedItem = this.ViewModel.SelectedItem;
            Int32 index = this.ViewModel.Items.IndexOf(selectedItem);
            Int32 newIndex = index - 1;

            // Inserting at index - 1 after the removal puts the item before its old predecessor:
            // A,B,C with C selected becomes A,C,B.
            this.ViewModel.Items.RemoveAt(index);
            this.ViewModel.Items.Insert(newIndex, selectedItem);
            this.ViewModel.SelectedItem = selectedItem;
        }
    }
}
