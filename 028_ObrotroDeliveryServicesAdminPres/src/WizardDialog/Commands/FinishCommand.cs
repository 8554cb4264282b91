/*
 * Enables finishing when a page is set and has all its data, and shows the button only while the
 * page's CanFinish is true. Execute is inherited, so running it raises OnExecuted without changing
 * the wizard step or checking IsValid.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using System.Windows;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    public class FinishCommand : WizardNavigationCommandBase
    {
        public FinishCommand(WizardDialogViewModel parent)
            : base(parent)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return this.CurrentViewModel != null && this.CurrentViewModel.HasAllData;
        }

        protected override void UpdateProperties()
        {
            if (this.CurrentViewModel.CanFinish)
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
