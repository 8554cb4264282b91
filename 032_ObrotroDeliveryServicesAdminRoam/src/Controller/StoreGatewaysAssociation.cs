/*
 * Collects, for one store, the gateways and the internal and external beacons of the roaming
 * service linked to the store's IIS site. The constructor resolves IRoamingBL from the IoC
 * container, fetches every gateway, looks up the service by the reference taken from the store's
 * site details, then resolves the service's gateway references against the full gateway list. A
 * null store leaves an empty StoreDisplayDTO and empty lists. A missing service, or missing
 * references or beacon lists, sets the matching property to null instead.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.Utilities;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controller
{
    public class StoreGatewaysAssociation
    {
        public StoreGatewaysAssociation(StoreDisplayDTO store)
        {
            Logger.TraceInfo("Creating StoreGatewaysAssociation.");
            // These defaults survive only on the null-store path, where callers get empty lists.
            // On every other path each list is reassigned below and may become null.
            this.Store = new StoreDisplayDTO();
            this.Gateways = new List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.GatewayDTO>();
            this.InternalBeacons = new List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO>();
            this.ExternalBeacons = new List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO>();
                
            if (store == null)
            {
                Logger.TraceInfo("StoreGatewaysAssociation called with (null) store");
                return;
            }

            IRoamingBL roaming = IoC.Resolve<IRoamingBL>();
            List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.GatewayDTO> allGateways = roaming.GetGateways();

            this.Store = store;

            // Only store itself is null-checked, so StoreSiteSummary and IISSiteDetails must be
            // non-null here or construction throws.
            string serviceRef = this.Store.StoreSiteSummary.IISSiteDetails.GetServiceRef();
            var service = roaming.GetService(serviceRef);

            // Service gateway entries are only references, so they are matched against allGateways
            // to get full GatewayDTO objects. With no service or no references, Gateways is null
            // rather than empty.
            this.Gateways = service?.GatewayRefs != null
                ? GatewayUtilities.PopulateGatewayReferences(service.GatewayRefs, allGateways)
                : null;
            if (this.Gateways != null)
            {
                Logger.TraceInfo("{0} gateways found for store '{1}'", this.Gateways.Count, this.Store.Name);
            }
            
            this.InternalBeacons = service?.InternalBeacons;
            if (this.InternalBeacons != null)
            {
                Logger.TraceInfo("{0} internal beacons found for store '{1}'", this.InternalBeacons.Count, this.Store.Name);
            }

            this.ExternalBeacons = service?.ExternalBeacons;
            if (this.ExternalBeacons != null)
            {
                Logger.TraceInfo("{0} external beacons found for store '{1}'", this.ExternalBeacons.Count, this.Store.Name);
            }
        }


        public StoreDisplayDTO Store { get; private set; }
        public List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.GatewayDTO> Gateways { get; private set; }
        public List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO> InternalBeacons { get; private set; }
        public List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.BeaconDTO> ExternalBeacons { get; private set; }

        public const int MinExternalBeaconsCount = 2;
    }
}
