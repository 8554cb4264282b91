/*
 * Runs the last step of a store-creation wizard on its own thread. If the wizard's Creating page
 * is a CreatingStoreViewModel, it installs the store service record feature, sets the store
 * endpoint (and the auth endpoint if one is found), registers the store service, passes the store
 * to the remote access page and saves an account for it. When full VPN is chosen, it also adds a
 * VPN service to that account. For any page type it then publishes the selected gateways through
 * the event aggregator. An exception is logged and reported through RaiseError; otherwise
 * RaiseCompleted ends the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Common.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.Utilities;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.ServiceRecords.Admin.Model.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using GatewayConfigData = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.ExtendedGatewayDTO;

using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels
{
    public class StoreExtensionCreatingViewModel : CreatingViewModel
    {
        /// <summary>
        /// The wizard whose Creating page supplies the new store's summary, read once each time
        /// DoExecute runs.
        /// </summary>
        private readonly WizardViewModelBase wizardViewModel;
        /// <summary>
        /// Shared with the remote access page: DoExecute writes the new store summary into it and
        /// reads the chosen remote access type and gateway selections from it.
        /// </summary>
        private readonly RemoteAccessViewModel remoteAccessViewModel;

        public StoreExtensionCreatingViewModel(WizardViewModelBase wizardViewModel,
                                                RemoteAccessViewModel remoteAccessViewModel)
        {
            this.wizardViewModel = wizardViewModel;
            this.remoteAccessViewModel = remoteAccessViewModel;
        }

        public override void OnShow()
        {         
            Logger.TraceInfo("StoreExtensionCreatingViewModel.OnShow");
            // Runs the setup on a separate thread so the wizard UI stays responsive; completion is
            // reported through RaiseCompleted at the end of DoExecute, a failure through RaiseError.
            var worker = new ThreadStart(DoExecute);
            // IsBackground is left at its default of false, so a setup that is still running keeps
            // the process alive until it finishes.
            var myThread = new Thread(worker);
            myThread.Name = "StoreExtensionCreatingViewModel wizard create logic";
            myThread.Start();
        }

        private void DoExecute() {
            Logger.TraceInfo("Called StoreExtensionCreatingViewModel wizard create logic");
            try
            {
            // Any other kind of creating page skips all the store setup below but still reaches
            // the gateway publish.
            var creatingViewModel = wizardViewModel.Creating;            
            var creatingStoreViewModel = creatingViewModel as CreatingStoreViewModel;
            if (creatingStoreViewModel != null)
            {
                var newStoreSiteSummary = creatingStoreViewModel.StoreSiteSummary;
                var newIISSiteDetails = newStoreSiteSummary.IISSiteDetails;
                Logger.TraceInfo("StoreExtensionCreatingViewModel.DoExecute: New Store '{0}' ({1})", newIISSiteDetails.FriendlyName,
                    newStoreSiteSummary.ServiceUrlName);

                // and then create a store service record 
                IStoreServiceRecordBL storeBL = IoC.Resolve<IStoreServiceRecordBL>();
                Logger.TraceInfo("creating storeservicerecord feature");
                // Installs the feature for the site, found by its id and virtual path, before the
                // endpoints below are set against the site's service ref.
                storeBL.InstallSRFeature(newIISSiteDetails.Id, newIISSiteDetails.VirtualPath);
                Logger.TraceInfo("storeservicerecord feature created");

                // This service ref keys the endpoint calls and, later, the GetService lookup.
                string serviceRef = newIISSiteDetails.GetServiceRef();
                // service configuration - optional, set only when an authentication service endpoint is found
                string authEndPointUrl = StoreServiceUtilities.FindAuthServiceEndpointsUrl();
                Logger.TraceInfo("AuthEndpoint: {0}", authEndPointUrl);
                if (!String.IsNullOrEmpty(authEndPointUrl))
                {
                    storeBL.SetAuthEndpoint(serviceRef, authEndPointUrl);
                }
                // default store configuration
                // Manage WCF service level 'store' endpoint for storeservicerecord service
                string storeEndPointUrl =
                    StoreServiceUtilities.GetEndpointsUrlForVirtualPath(newIISSiteDetails.VirtualPath);
                Logger.TraceInfo("StoreEndpoint: {0}", storeEndPointUrl);
                // The store endpoint is set every time, unlike the auth endpoint.
                storeBL.SetStoreEndpoint(serviceRef, storeEndPointUrl);

                // create and configure account and service for deployment scenarios.
                IRoamingBL roamingBL = IoC.Resolve<IRoamingBL>();

                ServiceDTO serviceDto = StoreServiceUtilities.CreateStoreServiceDto(newStoreSiteSummary);
                roamingBL.AddService(serviceDto);

                // The remote access page gets the new store summary only after the service has
                // been added.
                remoteAccessViewModel.StoreSiteSummary = newStoreSiteSummary;
                remoteAccessViewModel.UpdateStore();

                // The service is read back by its ref after AddService and UpdateStore, and the
                // account is built from this stored copy rather than from the DTO built locally.
                serviceDto = roamingBL.GetService(newStoreSiteSummary.IISSiteDetails.GetServiceRef());

                AccountDto accountDto = StoreServiceUtilities.CreateStoreAccountDto(serviceDto);
                Logger.TraceInfo("[StoreExtensionCreatingViewModel.OnShow] Setting store account Updater to '{0}'",
                    UpdaterTypeDto.None);
                // The account gets no updater whatever remote access type is chosen.
                accountDto.UpdaterType = UpdaterTypeDto.None;
                Logger.TraceInfo("[StoreExtensionCreatingViewModel.OnShow] Setting store account RemoteAccess to '{0}'",
                    remoteAccessViewModel.RemoteAccessType);
                accountDto.RemoteAccessType = remoteAccessViewModel.RemoteAccessType;
                // Only full VPN adds the secure access plugin and a second, VPN service; the
                // account then lists that service by its ref.
                if (accountDto.RemoteAccessType == RemoteAccessTypeDto.FullVPN)
                {
                    accountDto.MetaData.Plugins.Add(ObrotroUpdaterPlugin.SecureAccessPluginGuid.ToString());

                    ServiceDTO vpnServiceDto = StoreServiceUtilities.CreateVPNServiceDto(serviceDto, newStoreSiteSummary);
                    Logger.TraceInfo("[StoreExtensionCreatingViewModel.OnShow] Adding VPN service '{0}' for store",
                        vpnServiceDto.ServiceRef);
                    roamingBL.AddService(vpnServiceDto);

                    accountDto.AnnotatedServices.Add(new AnnotatedServiceDto
                    {
                        ServiceRef = vpnServiceDto.ServiceRef,
                    });
                }
                // The account is saved once, after all plugin and service changes are on the DTO.
                roamingBL.AddOrUpdateAccount(accountDto);
            }
            else
            {
                Logger.TraceInfo("Ignoring creating view model: {0}", creatingViewModel);
            }

            // publish the event to change the gateway association if any
            List<ExtendedGatewayDTO> settings = new List<ExtendedGatewayDTO>();
            // Each selected gateway is matched by ID in the full gateway list, and an ID with no
            // match adds FirstOrDefault's default value. An empty selection publishes an empty
            // list.
            foreach (var selectedGateway in remoteAccessViewModel.SelectedGatewaysList)
            {
                GatewayConfigData gatewaysObj = remoteAccessViewModel.GatewaysList.FirstOrDefault(gw => gw.ID == selectedGateway.ID);
                settings.Add(gatewaysObj);
            }

            IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();
            // Published from the worker thread, so subscribers run on it unless they subscribed
            // with another thread option.
            eventAggregator.GetEvent<GatewaysAssociationChangedEvent>().Publish(settings);
            }
            catch (Exception ex)
            {
                // Reported as the page's error so the wizard rolls back instead of hanging.
                Logger.TraceException(ex, "StoreExtensionCreatingViewModel.DoExecute: store extension setup failed");
                RaiseError(new WizardErrorEventArgs(ex.Message));
                // Returning here skips RaiseCompleted, so the page raises either an error or
                // completion, never both.
                return;
            }

            base.RaiseCompleted();
        }
    }
}
