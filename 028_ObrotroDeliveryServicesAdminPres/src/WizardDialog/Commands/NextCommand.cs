/*
 * Follows the same validate-then-advance flow as the create command. It refreshes the page's
 * validity and warns with InvalidReason if the page is invalid; otherwise it adds the page's
 * forward step size to the wizard step and raises OnExecuted.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using System.Windows;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    public class NextCommand : WizardNavigationCommandBase
    {
        public NextCommand(ViewModels.WizardDialogViewModel parent, IMessageBoxProvider messageBoxProvider)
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
            this.CurrentViewModel.UpdateIsValidFlags();

            if (!this.CurrentViewModel.IsValid)
            {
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
            // Next is hidden whenever Finish or Create applies. For example, the review page
            // (CanCreate true, CanFinish false) shows Create and hides Next.
            if (!this.CurrentViewModel.CanFinish && !this.CurrentViewModel.CanCreate)
            {
                this.Visibility = Visibility.Visible;
            }

            else
            {
                this.Visibility = Visibility.Collapsed;
            }
        }
    }
}
