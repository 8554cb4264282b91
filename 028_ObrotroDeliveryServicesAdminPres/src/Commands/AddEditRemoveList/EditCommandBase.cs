/*
 * Base for edit commands on an editable list. It is enabled only while the view model reports a
 * selected item, and Execute is left to subclasses.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList
{
    public abstract class EditCommandBase<T> : AddEditRemoveListCommandBase<T>
    {
        protected EditCommandBase(IAddEditRemoveListViewModel<T> viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(Object parameter)
        {
            return this.ViewModel.HasSelectedItem;
        }
    }
}
