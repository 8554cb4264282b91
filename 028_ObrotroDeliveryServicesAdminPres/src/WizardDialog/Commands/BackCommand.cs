/*
 * Moves the wizard back by the dialog's backward step size and then raises OnExecuted through the
 * base class. Visibility follows the page's ShowBack while enabling follows CanGoBack, so the
 * button can show and still be disabled.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using System.Windows;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    public class BackCommand : WizardNavigationCommandBase
    {
        public BackCommand(WizardDialogViewModel parent)
            : base(parent)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return this.CurrentViewModel != null && this.CurrentViewModel.CanGoBack;
        }

        public override void Execute(object parameter)
        {
            // The step changes first so that OnExecuted listeners see the new value.
            this.WizardDialogViewModel.WizardStep -= this.WizardDialogViewModel.WizardBackwardStepSize;
            base.Execute(parameter);
        }

        protected override void UpdateProperties()
        {
            this.Visibility = this.CurrentViewModel.ShowBack ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
