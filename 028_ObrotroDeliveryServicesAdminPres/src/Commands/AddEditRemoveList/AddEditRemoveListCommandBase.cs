/*
 * Common base that fixes the list commands' view model type to IAddEditRemoveListViewModel of the
 * item type.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList
{
    public abstract class AddEditRemoveListCommandBase<T> : CommandBase<IAddEditRemoveListViewModel<T>>
    {
        protected AddEditRemoveListCommandBase(IAddEditRemoveListViewModel<T> viewModel) : base(viewModel)
        {
        }
    }
}
