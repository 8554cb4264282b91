/*
 * Holds the create-service wizard state specific to authentication, namely the service location
 * and the method choice. Creating, Summary and Error, which CreateAuthWizardHelper also sets, come
 * from WizardViewModelBase.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;


namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService
{  
    public class CreateServiceViewModel : WizardViewModelBase
    {

        /// <summary>
        /// Typed as the base location view model; CreateAuthWizardHelper puts an
        /// AuthServiceLocationViewModel here.
        /// </summary>
        public ServiceLocationViewModel ServiceLocation { get; set; }

        public AuthenticationMethodsViewModel AuthenticationMethods { get; set; }

    }


}
