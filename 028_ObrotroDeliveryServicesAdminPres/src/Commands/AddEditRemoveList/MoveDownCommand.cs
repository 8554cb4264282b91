/*
 * Moves the view model's selected item one place later in its list. It is enabled only when
 * something is selected, present and not already last.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList
{
    public class MoveDownCommand<T> : AddEditRemoveListCommandBase<T>
    {
        public MoveDownCommand(IAddEditRemoveListViewModel<T> viewModel) : base(viewModel)
        {
        }

        public override Boolean CanExecute(Object parameter)
        {
            if (!this.ViewModel.HasSelectedItem)
            {
                return false;
            }

            // IndexOf returns -1 for an item not in the list, so that case is excluded
            // below.
            Int32 index = this.ViewModel.Items.IndexOf(this.ViewModel.SelectedItem);

            // With three items, indices 0 and 1 pass, while index 2, the last, fails because
            // nothing follows it.
            return index >= 0 && index < (this.ViewModel.Items.Count - 1);
        }

        public override void Execute(Object parameter)
        {
            T selectedItem = this.ViewModel.SelectedItem;
            Int32 index = this.ViewModel.Items.IndexOf(selectedItem);
            Int32 newIndex = index + 1;

            // Removing first and then inserting at index + 1 puts the item after its old
            // neighbour: A,B,C with A selected becomes B,A,C.
            this.ViewModel.Items.RemoveAt(index);
            this.ViewModel.Items.Insert(newIndex, selectedItem);
            // Reassigning the selection after the move keeps the moved item selected.
            this.ViewModel.SelectedItem = selectedItem;
        }
    }
}
