/*
 * Creates the authentication site on a background thread when its wizard page is shown. CreateSite
 * builds a CreateAuthenticationSiteInfo from the service location and the authentication methods
 * page of the CreateServiceViewModel. It then calls AuthenticationBL.CreateSite, refreshes the
 * controller's site list and raises completion. Any failure is logged and reported through
 * RaiseError.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.CreateService.Model
{
    using System;
    using System.Threading;

    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Authentication.Properties;
    using Obrotro.DeliveryServices.Admin.Exceptions;
    using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    public class CreatingAuthServiceViewModel : CreatingViewModel
    {
        /// <summary>
        /// Set to true only after CreateSite on the business layer returns without throwing.
        /// </summary>
        private bool Created;
        private readonly CreateServiceViewModel CreateServiceViewModel;

        /// <summary>
        /// This constructor leaves AuthenticationBL and CreateServiceViewModel null. A later
        /// CreateSite call would then throw, and the general catch would report that error.
        /// </summary>
        public CreatingAuthServiceViewModel()
        {
        }

        public CreatingAuthServiceViewModel(IAuthenticationBL authenticationBL, CreateServiceViewModel createServiceViewModel)
        {
            CreateServiceViewModel = createServiceViewModel;
            AuthenticationBL = authenticationBL;
        }

        public IAuthenticationBL AuthenticationBL { get; set; }

        public virtual AuthenticationSiteSummary AuthenticationSiteSummary { get; private set; }

        /// <summary>
        /// Every call starts a new thread and returns at once. RaiseCompleted and RaiseError are
        /// then raised from that worker thread, not from the calling thread.
        /// </summary>
        public override void OnShow()
        {
            var start = new ThreadStart(CreateSite);
            var thread = new Thread(start) { Name = "Create Auth Site" };
            thread.Start();
        }

        private void CreateSite()
        {
            try
            {
                var createAuthSiteInfo = GetCreateAuthInfoModel();
                AuthenticationBL.CreateSite(createAuthSiteInfo);
                Created = true;
                // The site list is refreshed before completion is raised, so the completed
                // handlers see the new site.
                AuthenticationController.RefreshAuthenticationSites();
                RaiseCompleted();
            }
            catch (DeliveryServicesAdminException exception)
            {
                Logger.LogException(exception, Resources.CreatingAuthServiceViewModel_CreateSite_An_error_occured_during_creating_an_Authentication_Service);
                RaiseError(new WizardErrorEventArgs(exception.Message));
            }
            catch (Exception exception)
            {
                var message = Resources.CreatingAuthServiceViewModel_CreateSite_An_error_occured_during_creating_an_Authentication_Service;
                Logger.LogException(exception, message);
                RaiseError(new WizardErrorEventArgs(message));
            }
        }

        protected virtual CreateAuthenticationSiteInfo GetCreateAuthInfoModel()
        {
            var summary = new CreateAuthenticationSiteInfo(CreateServiceViewModel.ServiceLocation.HostBaseUrl, CreateServiceViewModel.ServiceLocation.SelectedIISSite)
            {
                IISSiteDetails = GetIISDetails(CreateServiceViewModel.ServiceLocation)
            };
            // This must come before AddAuthMethods, because it copies the checkbox states onto the
            // packages that AddAuthMethods reads.
            CreateServiceViewModel.AuthenticationMethods.UpdatePackageSelections();
            summary.AddAuthMethods(CreateServiceViewModel.AuthenticationMethods.Packages);
            return summary;
        }
    }
}
