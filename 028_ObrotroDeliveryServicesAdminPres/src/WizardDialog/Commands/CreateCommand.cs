/*
 * Validates the current page on execute. If the page is invalid it shows a warning with the page's
 * InvalidReason; otherwise it advances the wizard by the page's own forward step size and raises
 * OnExecuted. The button shows only while the page's CanCreate is true.
 */
using System.Windows;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    public class CreateCommand : WizardNavigationCommandBase
    {
        public CreateCommand(WizardDialogViewModel parent, IMessageBoxProvider messageBoxProvider)
            : base(parent)
        {
            this.MessageBoxProvider = messageBoxProvider;
        }

        protected IMessageBoxProvider MessageBoxProvider { get; set; }

        public override bool CanExecute(object parameter)
        {
            return this.CurrentViewModel != null && this.CurrentViewModel.HasAllData;
        }

        public override void Execute(object parameter)
        {
            // Validity flags are refreshed first, because CanExecute checked only HasAllData and
            // IsValid may be stale.
            this.CurrentViewModel.UpdateIsValidFlags();

            if (!this.CurrentViewModel.IsValid)
            {
                // On failure the step is unchanged and OnExecuted is not raised, so the wizard
                // stays on this page.
                this.MessageBoxProvider.ShowWarning(this.CurrentViewModel.InvalidReason);
            }

            else
            {
                this.WizardDialogViewModel.WizardStep += this.CurrentViewModel.WizardPageForwardStepSize;
                base.Execute(parameter);
            }
        }

        protected override void UpdateProperties()
        {
            this.Visibility = this.CurrentViewModel.CanCreate ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
