using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    /// <summary>
    /// Summary description for Beacon.
    /// </summary>
    [DataContract]
    public class BeaconDTO
    {
        /// <summary>
        /// the hostName of the beacon. Required
        /// </summary>
        [DataMember(Name = "host")]
        public string Host { get; set; }
    }

    /// <summary>
    /// Selects which beacon list IRoamingBL.GetBeacons returns.
    /// </summary>
    public enum BeaconType
    {
        Internal,
        External
    }
}
