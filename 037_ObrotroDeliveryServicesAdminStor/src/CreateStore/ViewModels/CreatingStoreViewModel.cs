/*
 * Runs the actual store creation when the creating page is shown, on a background thread so the
 * wizard stays responsive. The steps run in a fixed order: build a CreateStoreInfo from the name
 * and delivery controller pages, create the store, configure it (authentication certificate,
 * subscriptions, online applications), then read back its summary. After that it publishes events
 * and signals completion. A failure during configuration removes the new store before the error
 * reaches the catch blocks, and every failure becomes a wizard error event rather than an
 * unhandled exception on the worker thread.
 */
using System;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Model.Events;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Microsoft.ManagementConsole.Advanced;
using Microsoft.Practices.Composite.Events;
using IoCContainer = Unity.IUnityContainer;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class CreatingStoreViewModel : CreatingViewModel
    {
        private readonly ServiceLocationViewModel serviceLocationViewModel;
        private readonly DeliveryControllersViewModel deliveryControllersViewModel;
        private readonly GoToMeetingViewModel goToMeetingViewModel;
        private readonly ErrorViewModel errorViewModel;

        /// <summary>
        /// Assigned on the worker thread at the start of CreateStore; RollBack and the
        /// configuration steps read its IISSiteDetails, so they only work after it is set.
        /// </summary>
        private CreateStoreInfo createStoreInfo;
        private bool created;

        #region public Properties
        private IEventAggregator EventAggregator { get; set; }

        public virtual StoreSiteSummary StoreSiteSummary { get; set; }
        public virtual SiteSummaryBase AuthenticationSiteSummary { get; set; }
        public IStoresBL StoresBL { get; set; }
        #endregion public Properties

        /// <summary>
        /// Sets only ProgressText; the services, EventAggregator and page view models stay unset,
        /// so CreateStore cannot run on an instance built this way.
        /// </summary>
        public CreatingStoreViewModel()
        {
            ProgressText = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.WizardPageCreating_ProgressText;
            Logger.TraceInfo("Progress text: {0}", ProgressText);
        }

        public CreatingStoreViewModel(SiteSummaryBase authenticationSiteSummary, ServiceLocationViewModel serviceLocationViewModel, IStoresBL storesBL, DeliveryControllersViewModel deliveryControllersViewModel, GoToMeetingViewModel goToMeetingViewModel, ErrorViewModel errorViewModel)
        {
            ProgressText = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.WizardPageCreating_ProgressText;
            this.serviceLocationViewModel = serviceLocationViewModel;
            this.goToMeetingViewModel = goToMeetingViewModel;
            this.errorViewModel = errorViewModel;
            this.deliveryControllersViewModel = deliveryControllersViewModel;
            EventAggregator = IoC.Resolve<IEventAggregator>();
            StoresBL = storesBL;
            AuthenticationSiteSummary = authenticationSiteSummary;
            Logger.TraceInfo("Progress text: {0}", ProgressText);
        }

        #region WizardPageViewModelBase Overrides

        /// <summary>
        /// Each call starts a new thread; completion and failure are reported back through
        /// RaiseCompleted or RaiseError instead of a return value.
        /// </summary>
        public override void OnShow()
        {
            var thread = new System.Threading.Thread(CreateStore)
            {
                Name = "Create Store Service"
            };

            thread.Start();
        }

        #endregion WizardPageViewModelBase Overrides

        /// <summary>
        /// Removal failures are logged and swallowed, so the exception that caused the rollback is
        /// the one that continues upward.
        /// </summary>
        public override void RollBack()
        {
            Logger.TraceInfo("Create Store service failed. Rolling back installation of store");
            try
            {
                StoresBL.RemoveService(createStoreInfo.IISSiteDetails);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.CreatingStoreViewModel_RollBackStoreCreation_Roll_back_failed);
            }
        }

        /// <summary>
        /// Creation comes before configuration because each configuration call addresses the new
        /// store through its IISSiteDetails. A failure inside CreateStoreService itself is not
        /// rolled back here, since only ConfigureService calls RollBack.
        /// </summary>
        private void CreateStore()
        {
            try
            {
                createStoreInfo = GetCreateStoreInfoModel();
                
                CreateStoreService();

                ConfigureService();
                
                created = true;

                // The summary is read only after configuration succeeded. Its ServiceId,
                // certificate and friendly name feed the log line, CreatedServiceName, both events
                // and, later, the summary page.
                GetSiteSummaries();

                Logger.TraceInfo("CreatingStoreViewModel.CreateStore: Store created with [FriendlyName: {0}] [ServiceID: {1}]", StoreSiteSummary.IISSiteDetails.FriendlyName, StoreSiteSummary.ServiceId);
                CreatedServiceName = StoreSiteSummary.IISSiteDetails.FriendlyName;
                // Subscribers are notified of the new store first, then of the relying-party
                // certificate it now holds, and only after both does the wizard move on through
                // RaiseCompleted.
                EventAggregator.GetEvent<StoreCreatedEvent>().Publish(StoreSiteSummary);
                EventAggregator.GetEvent<ServiceCertificateCreatedEvent>().Publish(new ServiceCertificateCreatedEventArgs("Stores", CertificateUsage.RelyingPartyServiceCertificate, StoreSiteSummary.ServiceId, StoreSiteSummary.ServiceTokenCertificateId, StoreSiteSummary.ServiceTokenCertificate));
                RaiseCompleted();
            }
            catch (DeliveryServicesAdminException ex)
            {
                // Admin exceptions carry a message fit for the user, so the wizard shows
                // ex.Message as is.
                Logger.LogException(ex, Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.CreatingStoreViewModel_CreateStore_An_error_occured_while_creating_a_Store_Service);
                RaiseError(new Presentation.Model.Wizard.EventArguments.WizardErrorEventArgs(ex.Message));
            }
            catch (Exception ex)
            {
                // Any other exception is logged in full, but the user sees only the generic
                // resource message.
                var message = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.CreatingStoreViewModel_CreateStore_An_error_occured_while_creating_a_Store_Service;
                Logger.LogException(ex, message);
                RaiseError(new Presentation.Model.Wizard.EventArguments.WizardErrorEventArgs(message));
            }
        }

        private void GetSiteSummaries()
        {
            StoreSiteSummary = StoresBL.GetSummary(createStoreInfo.IISSiteDetails);
        }

        /// <summary>
        /// Any failure in these three steps removes the half-configured store and is then rethrown
        /// unchanged, so CreateStore still logs it and raises the wizard error.
        /// </summary>
        private void ConfigureService()
        {
            try
            {
                // The authentication service's ID, token issuer URL and token certificate come
                // from the AuthContext captured by the controller, which ties the new store to
                // that authentication service.
                StoresBL.AddAuthenticationCertificate(createStoreInfo.IISSiteDetails, AuthenticationSiteSummary.ServiceId, AuthenticationSiteSummary.ServiceTokenIssuerUrl, AuthenticationSiteSummary.ServiceTokenCertificateId, AuthenticationSiteSummary.ServiceTokenCertificate);
                
                SetupSubscriptions();

                SetupGenericApplications();
            }
            catch
            {
                RollBack();
                throw;
            }
        }
        
        private void CreateStoreService()
        {
            StoresBL.CreateStore(createStoreInfo);
        }

        private void SetupSubscriptions()
        {
            Logger.TraceInfo("CreatingStoreViewModel.SetupSubscriptions");
            StoresBL.EnableSubscriptions(createStoreInfo.IISSiteDetails);
        }

        /// <summary>
        /// The update call is skipped when the options report no enabled application, so clearing
        /// all three include flags leaves the store's defaults untouched.
        /// </summary>
        private void SetupGenericApplications()
        {
            var genericApplicationsOptions = new GenericApplicationsOptions
            {
                GoToMeeting = GetGoToMeetingOption(),
                GoToWebinar = GetGoToWebinarOption(),
                GoToTraining = GetGoToTrainingOption()
            };

            if (genericApplicationsOptions.HasEnabledApplications)
            {
                StoresBL.UpdateGenericApplications(createStoreInfo.IISSiteDetails, genericApplicationsOptions);
            }
        }

        /// <summary>
        /// The three option builders differ only in which include flag they read; all share the
        /// single delivery Option.
        /// </summary>
        private GenericApplicationOptions GetGoToMeetingOption()
        {
            return new GenericApplicationOptions
            {
                Enabled = goToMeetingViewModel.ObrotroOnlineViewModel.IncludeGoToMeeting,
                DeliveryOption = goToMeetingViewModel.ObrotroOnlineViewModel.Option
            };
        }
        private GenericApplicationOptions GetGoToWebinarOption()
        {
            return new GenericApplicationOptions
            {
                Enabled = goToMeetingViewModel.ObrotroOnlineViewModel.IncludeGoToWebinar,
                DeliveryOption = goToMeetingViewModel.ObrotroOnlineViewModel.Option
            };
        }
        private GenericApplicationOptions GetGoToTrainingOption()
        {
            return new GenericApplicationOptions
            {
                Enabled = goToMeetingViewModel.ObrotroOnlineViewModel.IncludeGoToTraining,
                DeliveryOption = goToMeetingViewModel.ObrotroOnlineViewModel.Option
            };
        }
        
        /// <summary>
        /// Synchronization is always enabled. The host URL, site and IIS details all come from
        /// the store name page.
        /// </summary>
        private CreateStoreInfo GetCreateStoreInfoModel()
        {
            var createStoreInfo = new CreateStoreInfo(serviceLocationViewModel.HostBaseUrl, serviceLocationViewModel.SelectedIISSite)
            {
                IISSiteDetails = GetIISDetails(serviceLocationViewModel),
                Farmset = GetDeliveryControllerSettings(),
                EnableSynchronization = ApplicationSyncronizationOption.Enabled
            };

            return createStoreInfo;
        }

        /// <summary>
        /// Adds one farm per delivery controller entry, in list order; an empty list gives a
        /// Farmset with no farms.
        /// </summary>
        private Farmset GetDeliveryControllerSettings()
        {
            var farmset = new Farmset();
            foreach (FarmViewModel farmViewModel in deliveryControllersViewModel.DeliveryControllers)
            {
                farmset.Farms.Add(farmViewModel.Farm);
            }
            return farmset;
        }
    }
}
