/*
 * Declares the roaming business layer that the admin console calls to read and change the roaming
 * configuration. It groups operations on beacons, Access Gateways of versions 5, 9 and 10,
 * services, and the accounts that publish those services. Further members link services to
 * gateways, remove a store from services and accounts, export service records, install the roaming
 * and gateway discovery features, and add or update the certificate of an authentication service's
 * tokens. Services and accounts are keyed by a service ref string, the value ServiceDTO.ServiceRef
 * holds. Only the contract is declared here, so the rules each call keeps depend on the
 * implementation.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Commands;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces
{
    public interface IRoamingBL
    {
        void SetExternalBeacons(List<BeaconDTO> beacons);
        void SetInternalBeacon(BeaconDTO beacon);
        void AddExternalBeacon(BeaconDTO beacon);
        /// <summary>
        /// BeaconType has two values, Internal and External, matching the internal setter and the
        /// external setter and adder above.
        /// </summary>
        List<BeaconDTO> GetBeacons(BeaconType beaconType);
        /// <summary>
        /// The gateways passed here carry their beacon hosts in Beacons, where
        /// GatewayDTO.GetFqdnBeaconHost reads the first entry as the gateway's own host.
        /// </summary>
        void AddBeaconsFromGateways(List<GatewayDTO> gateways);

        /// <summary>
        /// All three version adders take the base GatewayDTO. AGVersion5 is the subclass for
        /// version 5 gateways and presets Version to Version5x.
        /// </summary>
        void AddV5Gateway(GatewayDTO gateway);
        void AddV9Gateway(GatewayDTO gateway);
        void AddV10Gateway(GatewayDTO gateway);
        List<GatewayDTO> GetGateways();
        void UpdateGateway(GatewayDTO gateway);
        void RemoveGateway(GatewayDTO gateway);

        ServiceDTO GetService(string serviceRef);
        List<ServiceDTO> GetServices();
        bool UpdateService(ServiceDTO service);
        void AddService(ServiceDTO newService);
        void RemoveService(ServiceDTO service);

        AccountDto GetAccount(string accountId);
        AccountDto GetAccountFromService(string serviceRef);
        List<AccountDto> GetAccounts();
        void SetAccounts(List<AccountDto> accounts);
        void UpdateAccount(AccountDto account);
        void AddOrUpdateAccount(AccountDto newAccount);
        /// <summary>
        /// Accounts built by StoreServiceUtilities.CreateStoreAccountDto start with
        /// RemoteAccessType and UpdaterType both None. This call and the three updater setters
        /// below change the account linked to the service named by serviceRef.
        /// </summary>
        void SetAccountRemoteAccessType(string serviceRef, RemoteAccessTypeDto remoteAccessType);
        void SetAccountReceiverObrotroUpdater(string serviceRef, IEnumerable<Guid> pluginIds);
        void SetAccountReceiverMerchandisingServerUpdater(string serviceRef, string serverUrl);
        void SetAccountNoReceiverUpdater(string serviceRef);

        void RemoveStoreFromServicesAndAccounts(IISSiteDetails iisSiteDetails);

        void SetServiceGateways(string serviceRef, IList<GatewayDTO> gateways);
        IDictionary<string, string> GetServicesUsingGateways();
        IDictionary<string, string> GetServicesUsingGateway(string gatewayId);

        /// <summary>
        /// serviceRefs defaults to null, so callers can leave it out.
        /// </summary>
        Services ExportServiceRecords(List<string> serviceRefs = null);
        serviceListType ExportServiceRecord(string serviceRef);

        void UpdateMerchandisingServers(IISSiteDetails iisSiteDetails, IEnumerable<string> servers);

        bool InstallAGDiscoverFeature();
        bool InstallRoamingFeature();

        RoamingSiteSummary GetRoamingSite();
        void AddAuthenticationCertificate(string authServiceId, string authServiceTokenIssuerUrl, string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate);
        void UpdateAuthenticationCertificate(string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate);
    }
}
