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

        public string ID { get; set; }

        /// <summary>
        /// The beacon's address, as the roaming configuration names it: the same as Host.
        /// </summary>
        public string Address
        {
            get { return Host; }
            set { Host = value; }
        }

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
