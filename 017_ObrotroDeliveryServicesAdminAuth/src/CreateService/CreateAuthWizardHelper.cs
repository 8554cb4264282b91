/*
 * Builds the complete create-service wizard view model from three services resolved out of the IoC
 * container. GetViewModel first fills the location, method and error parts. It then builds the
 * creating step from the whole view model and finally a summary over that creating step, so each
 * later part can use the earlier ones.
 */
using Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Presentation.Model;

namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService
{
    public class CreateAuthWizardHelper
    {
        /// <summary>
        /// The three service properties are public and settable, and the Build methods read them
        /// when GetViewModel runs, so a replacement assigned after construction is the one used.
        /// </summary>
        public IAuthenticationBL AuthenticationBL { get; set; }

        public IiisBL IISBL { get; set; }

        public IUtilitiesBL UtilitiesBL { get; set; }

        public CreateAuthWizardHelper()
        {
            this.IISBL = IoC.Resolve<IiisBL>();
            this.UtilitiesBL = IoC.Resolve<IUtilitiesBL>();
            this.AuthenticationBL = IoC.Resolve<IAuthenticationBL>();
        }

        public CreateServiceViewModel GetViewModel()
        {
            var viewModel = new CreateServiceViewModel
              {
                  ServiceLocation = BuildServiceLocationViewModel(),
                  AuthenticationMethods = BuildAuthMethodsViewModel(),
                  Error = new ErrorViewModel()
              };

            // Creating is built after the object initializer because it takes the finished view
            // model, including ServiceLocation and AuthenticationMethods.
            viewModel.Creating = this.BuildCreatingViewModel(viewModel);
            // The as cast cannot yield null here, since BuildCreatingViewModel always returns a
            // CreatingAuthServiceViewModel.
            viewModel.Summary = BuildSummaryViewMode(viewModel.Creating as CreatingAuthServiceViewModel);

            return viewModel;
        }

        private AuthServiceLocationViewModel BuildServiceLocationViewModel()
        {
            return new AuthServiceLocationViewModel(this.UtilitiesBL, this.IISBL);

        }

        private AuthenticationMethodsViewModel BuildAuthMethodsViewModel()
        {
            var authMethodsvm = new AuthenticationMethodsViewModel
            {
                Packages = this.AuthenticationBL.GetPackages()
            };
            return authMethodsvm;
        }

        private CreatingAuthServiceViewModel BuildCreatingViewModel(CreateServiceViewModel createViewModel)
        {
            return new CreatingAuthServiceViewModel(AuthenticationBL, createViewModel);
        }

        private static AuthenticationSummaryViewModel BuildSummaryViewMode(CreatingAuthServiceViewModel creating)
        {
            return new AuthenticationSummaryViewModel(creating);
        }
    }
}
