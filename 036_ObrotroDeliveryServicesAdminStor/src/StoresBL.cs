namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Certificates;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Wing.Model;
    using Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    using Microsoft.Practices.Composite.Events;

    using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands;

    /// <summary>Business logic for managing Stores</summary>
    public class StoresBL : PowerShellModule, IStoresBL, ITokenCertificateBL
    {
        public const string UpdateStarted = "UpdateStarted";

        private readonly Dictionary<string, StatusMessage> updatingStores = new Dictionary<string, StatusMessage>();

        /// <summary>Initializes a new instance of the StoresBL class</summary>
        /// <param name="commandRunnerFactory">A command runner factory instance</param>
        public StoresBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed StoresBL");
            // Name and ModuleFile are set on the base module after base construction. The module
            // file path is relative.
            this.Name = "StoresModule";
            this.ModuleFile = @"Cmdlets\StoresModule.psm1";
        }

        #region IStoresBL Members

        /// <summary>Gets the list of existing stores at the current location of PowerShell session</summary>
        /// <returns>List of existing store sites</returns>
        public List<StoreSiteSummary> GetStores()
        {
            Logger.TraceInfo("Getting Stores list");

            // Each call runs the summary command anew, so results reflect the current state of the
            // session location rather than a cached copy.
            var cmd = new GetStoreServicesSummary();
            this.CommandRunnerFactory.Create().RunCommand(cmd);

            var storeSummaries = cmd.StoreSummaries;
            // A null or empty summary list is returned unchanged to the caller.
            if (storeSummaries != null && storeSummaries.Count > 0)
            {
                foreach (var s in storeSummaries)
                {
                    // Every summary from a fresh read has its status messages reset before it is
                    // returned.
                    this.ResetSummaryStatus(s);
                }
            }

            return (storeSummaries);
        }

        /// <summary>
        /// Replaces whatever status messages a summary carries with its defaults, so each read
        /// starts from the same baseline. A null summary is skipped.
        /// </summary>
        private void ResetSummaryStatus(StoreSiteSummary summary)
        {
            if (summary != null)
            {
                summary.StatusMessages.Clear();
                summary.StatusMessages.AddRange(summary.GetDefaultStatusMessages());
            }
        }

        /// <summary>Gets the details for a specified store</summary>
        /// <param name="storeSiteDetails">Details of the store</param>
        /// <returns>The specified store site details</returns>
        public StoreSiteSummary GetSummary(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo("Getting Store summary");
            var cmd = new GetStoreServicesSummary();
            this.CommandRunnerFactory.Create().RunCommand(cmd);

            // Stores are matched by IISSiteDetails equality. If no store matches, this yields
            // null, which ResetSummaryStatus ignores and the caller receives as is.
            var summary = cmd.StoreSummaries.FirstOrDefault(storeSiteSummary => storeSiteSummary.IISSiteDetails.Equals(storeSiteDetails));
            this.ResetSummaryStatus(summary);
            return summary;
        }

        /// <summary>Creates a store service</summary>
        /// <param name="createStoreInfo">The store information</param>
        public void CreateStore(CreateStoreInfo createStoreInfo)
        {
            Logger.Info(string.Format(Resources.StoresBL_CreateStore_Creating_Store_Service, createStoreInfo.IISSiteDetails.FriendlyName));

            var command = new CreateStoreServiceCommand(createStoreInfo);
            this.CommandRunnerFactory.Create().RunCommand(command);

            // The store is read back after creation so the farmset edited below is the default one
            // the new store actually holds, not one built locally.
            var summary = this.GetSummary(createStoreInfo.IISSiteDetails);
            var farmset = summary.GetDefaultFarmSet();
            // The requested farms replace the default farmset's farms rather than being merged
            // with them. An empty request leaves the default farmset with no farms.
            farmset.Farms.Clear();
            foreach (var farm in createStoreInfo.Farmset.Farms)
            {
                farmset.Farms.Add(farm);
            }

            // Going through UpdateFarmSet, rather than only the farmset command, means the
            // endpoints, the console notification and the gateway sync also run for a newly
            // created store.
            this.UpdateFarmSet(createStoreInfo.IISSiteDetails, farmset);
        }

        /// <summary>Installs a certificate used for authentication</summary>
        /// <param name="storeLocation">The Store, as an IIS site</param>
        /// <param name="authServiceId">The id of the authentication service for which to install the certificate</param>
        /// <param name="authServiceTokenIssuerUrl">The url of the authentication service for which to install the certificate</param>
        /// <param name="authServiceTokenCertificateId">The Id associated with the certificate</param>
        /// <param name="authServiceTokenCertificate">The certificate used for authentication</param>
        public void AddAuthenticationCertificate(
            IISSiteDetails storeLocation,
            string authServiceId,
            string authServiceTokenIssuerUrl,
            string authServiceTokenCertificateId,
            ICertificate authServiceTokenCertificate)
        {
            Logger.TraceInfo("Adding authentication certificate to store");

            var command = new AddAuthenticationCertificate(storeLocation, authServiceId, authServiceTokenIssuerUrl, authServiceTokenCertificateId, authServiceTokenCertificate);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Updates a certificate used for authentication</summary>
        /// <param name="authServiceTokenCertificateId">The certificate Id associated with the authentication service</param>
        /// <param name="authServiceTokenCertificate">The authentication certificate</param>
        public void UpdateAuthenticationCertificate(string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate)
        {
            Logger.TraceInfo("Updating authentication certificate for all stores");

            // No store is named here. The command receives only the certificate id and
            // certificate, matching the trace text about all stores.
            var command = new UpdateAuthenticationCertificate(authServiceTokenCertificateId, authServiceTokenCertificate);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Disables the store service subscriptions controller</summary>
        /// <param name="storeSiteDetails">The store site details</param>
        public void DisableSubscriptions(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo(string.Format(Resources.StoresBL_DisableSubscriptions_Disabling_subscriptions_for_the_store_service, storeSiteDetails.FriendlyName));

            var command = new DisableSubscriptionsCommand(storeSiteDetails);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Enables the store service subscriptions controller</summary>
        /// <param name="storeSiteDetails">The store site details</param>
        public void EnableSubscriptions(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo(string.Format(Resources.StoresBL_EnableSubscriptions_Enabling_subscriptions_for_the_store_service, storeSiteDetails.FriendlyName));

            var command = new EnableSubscriptionsCommand(storeSiteDetails);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Updates the Generic Apps settings for a given store</summary>
        /// <param name="iisSiteDetails">The store for which to update the Generic Apps setting for</param>
        /// <param name="genericApplicationsOptions">Information on the setting to change</param>
        public void UpdateGenericApplications(IISSiteDetails iisSiteDetails, GenericApplicationsOptions genericApplicationsOptions)
        {
            Logger.Info(string.Format(Resources.StoresBL_UpdateGenericApplications_Updating_generic_applications_settings_for_the_store_service, iisSiteDetails.FriendlyName));
            var command = new UpdateGenericApplicationsCommand(iisSiteDetails, genericApplicationsOptions);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Updates the Secure Access settings for a given store</summary>
        /// <param name="iisSiteDetails">The store for which to update the Secure Access setting for</param>
        /// <param name="secureAccessOptions">Information on the setting to change</param>
        public void UpdateSecureAccess(IISSiteDetails iisSiteDetails, SecureAccessOptions secureAccessOptions)
        {
            Logger.Info(string.Format(Resources.StoresBL_UpdateSecureAccess_Updating_Secure_Access_settings_for_the_store_service, iisSiteDetails.FriendlyName));
            var command = new UpdateSecureAccessCommand(iisSiteDetails, secureAccessOptions);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Updates Gateways for a given store</summary>
        /// <param name="iisSiteDetails">The store for which to update the Gateways</param>
        /// <param name="gateways">Information on the setting to change</param>
        public void UpdateGateways(IISSiteDetails iisSiteDetails, IEnumerable<Gateway> gateways)
        {
            Logger.Info(string.Format(Resources.StoresBL_UpdateStoreGateways, iisSiteDetails.FriendlyName));
            var command = new UpdateGatewaysCommand(iisSiteDetails, gateways);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Removes the store service from the PowerShell session location</summary>
        /// <param name="iisSiteDetails">The store site details</param>
        public void RemoveService(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(string.Format(Resources.StoresBL_RemoveService_Removing_the_Store_Service, iisSiteDetails.FriendlyName));

            var command = new RemoveStoreCommand(iisSiteDetails);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Updates the farmset for the specified store service</summary>
        /// <param name="iisSiteDetails">The store site details</param>
        /// <param name="farmset">The new farmset to apply to the site details</param>
        public void UpdateFarmSet(IISSiteDetails iisSiteDetails, Farmset farmset)
        {
            Logger.Info(Resources.StoresBL_UpdateFarmSet_Update_farmsets_for_the_store_service, iisSiteDetails.FriendlyName);

            // The command takes the site id and virtual path rather than the whole site details.
            // The friendly name serves only for logging.
            var command = new UpdateFarmSetCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath, farmset);
            this.CommandRunnerFactory.Create().RunCommand(command);

            // Endpoints are updated only after the farmset command has run, so they are derived
            // from the farmset just written.
            CGEEndpointsUtilities.UpdateCGEEndpoints(iisSiteDetails, this, farmset);

            // Listeners are notified after the farmset command and the endpoint update have both
            // run, so a fresh summary read sees the new farms.
            this.PublishFarmsetsUpdated();

            // Gateway sync runs last and only gets this farmset's farm names. A failure here
            // surfaces to the caller after the console has already been told of the change.
            this.SyncOptimalGatewaysForFarms(iisSiteDetails, farmset);
        }

        /// <summary>Updated delivery service to store communication endpoints</summary>
        /// <param name="iisSiteDetails">The store site details</param>
        /// <param name="serverUrl">URL containing the port where the service resides at</param>
        public void SetDSCGEEndpoints(IISSiteDetails iisSiteDetails, string serverUrl)
        {
            Logger.Info(Resources.StoresBL_SetDSCGEEndpoints, iisSiteDetails.FriendlyName, serverUrl);
            // The server URL is passed through as given. Nothing here parses the port from it.
            var command = new SetDSCGEEndpointsCommand(iisSiteDetails, serverUrl);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Removed delivery service to store communication endpoints</summary>
        /// <param name="iisSiteDetails">The store site details</param>
        public void RemoveDSCGEEndpoints(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.StoresBL_RemoveDSCGEEndpoints, iisSiteDetails.FriendlyName);
            var command = new RemoveDSCGEEndpointsCommand(iisSiteDetails);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Updates the service token certificate of the store service</summary>
        /// <param name="iisSiteDetails">The store site details</param>
        /// <param name="certificate">Information about the certificate to apply</param>
        public void UpdateServiceTokenCertificate(IISSiteDetails iisSiteDetails, ICertificate certificate) 
        {
            Logger.Info(string.Format(Resources.StoresBL_UpdateServiceTokenCertificate_Update_Certificate_for_the_store_service, iisSiteDetails.FriendlyName));
            var command = new UpdateStoreCertificate(iisSiteDetails, certificate);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>Get Authentication related details for the store</summary>
        /// <param name="iisSiteDetails">The store details</param>
        /// <returns>Webapplication instance of the authentication service for the store</returns>
        public WebApplicationInstance GetStoreAuthentication(IISSiteDetails iisSiteDetails)
        {
            // The result is whatever the command exposes after running. This method does no check
            // of its own for a store without an authentication service.
            var cmd = new GetStoreAuthenticationService(iisSiteDetails);
            this.CommandRunnerFactory.Create().RunCommand(cmd);
            return cmd.AuthenticationInstance;
        }

        /// <summary>Determines if a store service has user mappings.</summary>
        /// <param name="iisSiteDetails">The store site details</param>
        /// <returns>Whether the store service has user mappings or not</returns>
        public bool GetHasUserMappings(IISSiteDetails iisSiteDetails)
        {
            Logger.TraceInfo("StoresBL.GetHasUserMappings: {0}", iisSiteDetails.FriendlyName);

            // The lookup is keyed by site id and virtual path, not by friendly name, which is used
            // only for the trace.
            var cmd = new GetUserMappingsCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath);
            this.CommandRunnerFactory.Create().RunCommand(cmd);

            return cmd.HasUserMappings;
        }

        #endregion

        /// <summary>
        /// Tells the console that farmsets changed. It publishes the farmsets of every store from a
        /// new summary read, not just the one that was updated, so listeners get a full list.
        /// </summary>
        private void PublishFarmsetsUpdated()
        {
            try
            {
                var cmd = new GetStoreServicesSummary();
                this.CommandRunnerFactory.Create().RunCommand(cmd);

                var storeSummaries = cmd.StoreSummaries;

                var eventAggregator = IoC.Resolve<IEventAggregator>();
                // Flattens every store's farmsets into one list. A store with several farmsets
                // contributes each of them, for example 2 stores with 1 and 3 farmsets give 4
                // entries.
                eventAggregator.GetEvent<FarmsetsChangedEvent>().Publish(storeSummaries.SelectMany(summary => summary.Farmsets).ToList());
            }
            catch (Exception ex)
            {
                // Any failure, whether reading summaries, resolving the aggregator or publishing,
                // is traced and swallowed. A failed notification never fails the farmset update
                // that triggered it.
                Logger.TraceError(string.Format(Resources.StoresBL_Failed_to_get_event_aggregator_Format, ex));
            }
        }

        private void SyncOptimalGatewaysForFarms(IISSiteDetails iisSiteDetails, Farmset farmset)
        {
            // Only farm names are passed on. Two farms with the same name yield a repeated name in
            // the array.
            var farmNames = farmset.Farms.Select(x => x.FarmName).ToArray();
            var command = new SyncOptimalGatewaysForFarmsCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath, farmNames);
            this.CommandRunnerFactory.Create().RunCommand(command);
        }
    }
}
