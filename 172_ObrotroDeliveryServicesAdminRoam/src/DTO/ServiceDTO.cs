/*
 * Data contract for a service in the roaming configuration. A store service and the VPN service
 * made from it share this type and differ by ServiceType. StoreServiceUtilities sets ID to a CRC32
 * hash of a lower-cased string, the discovery URL for a store and the service ref for a VPN
 * service.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    [DataContract(Name = "Service")]
    public class ServiceDTO
    {
        [DataMember(Name = "Address")]
        public string Address { get; set; }
        [DataMember(Name = "Description")]
        public string Description { get; set; }
        [DataMember(Name = "ID")]
        public string ID { get; set; }
        [DataMember(Name = "ServiceRef")]
        public string ServiceRef { get; set; }
        [DataMember(Name = "Name")]
        public string Name { get; set; }
        [DataMember(Name = "ServiceType")]
        public ServiceType ServiceType { get; set; }
        /// <summary>
        /// VPN services built by CreateVPNServiceDto get their own copy of this list from the
        /// store.
        /// </summary>
        [DataMember(Name = "GatewayRefs")]
        public List<GatewayRefDto> GatewayRefs { get; set; }
        [DataMember(Name = "InternalBeacons")]
        public List<BeaconDTO> InternalBeacons { get; set; }
        [DataMember(Name = "ExternalBeacons")]
        public List<BeaconDTO> ExternalBeacons { get; set; }
    }


    /// <summary>
    /// GetServiceRecordForStore writes this value into the record's type through ToDTOString.
    /// </summary>
    public enum ServiceType
    {
        Store,
        VPN,
        MerchandisingServer
    }


}
