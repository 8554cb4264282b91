/*
 * Allows cancelling when no page is set or when the page allows it. Execute only raises
 * OnExecuted, and UpdateProperties leaves Visibility at its default value, Visible.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    public class CancelCommand : WizardNavigationCommandBase
    {
        public CancelCommand(WizardDialogViewModel parent)
            : base(parent)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return this.CurrentViewModel == null || this.CurrentViewModel.CanCancel;
        }

        protected override void UpdateProperties()
        {
        }
    }
}
