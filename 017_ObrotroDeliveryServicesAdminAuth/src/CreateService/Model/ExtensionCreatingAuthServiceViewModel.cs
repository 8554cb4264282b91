/*
 * Wraps the authentication creating step so that another wizard can host it. Each OnShow builds a
 * fresh create-service view model, forwards its Completed and Errored events through this object's
 * own events, and starts its creating step. RollBack acts on the step from the last OnShow, so
 * OnShow must run first.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model
{
    public class ExtensionCreatingAuthServiceViewModel : CreatingViewModel
    {
        private CreateServiceViewModel wizardViewModel;
        private readonly CreateAuthWizardHelper wizardHelper;
        public ExtensionCreatingAuthServiceViewModel()
        {
            this.wizardHelper = new CreateAuthWizardHelper();


        }
       
        public override void OnShow()
        {
            
            this.wizardViewModel = wizardHelper.GetViewModel();
            // Handlers are attached before OnShow so that a completion or error raised while
            // starting is still forwarded.
            wizardViewModel.Creating.Completed += OnComplete;
            wizardViewModel.Creating.Errored += OnError;
            this.wizardViewModel.Creating.OnShow();
        }

        public override void RollBack()
        {
            this.wizardViewModel.Creating.RollBack();
        }

        private void OnComplete(object sender, EventArgs args)
        {
            base.RaiseCompleted();
        }

        private void OnError(object sender, Presentation.Model.Wizard.EventArguments.WizardErrorEventArgs args)
        {
            base.RaiseError(args);
        }
    }
}
