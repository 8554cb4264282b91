/*
 * Base for add commands on an editable list. Adding is always enabled whatever the selection, and
 * Execute is left to subclasses.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList
{
    public abstract class AddCommandBase<T> : AddEditRemoveListCommandBase<T>
    {
        protected AddCommandBase(IAddEditRemoveListViewModel<T> viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(Object parameter)
        {
            return true;
        }
    }
}
