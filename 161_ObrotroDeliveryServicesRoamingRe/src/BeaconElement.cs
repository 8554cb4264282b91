using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a beacon: an address a client probes to learn whether it is inside the network.
    /// </summary>
    public class BeaconElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the id attribute.
        /// </summary>
        private const string IdAttributeName = "id";

        /// <summary>
        /// Name of the location element.
        /// </summary>
        private const string LocationElementName = "location";

        /// <summary>
        /// Get or set the id of the beacon.
        /// </summary>
        [ConfigurationProperty(IdAttributeName, IsKey = true, IsRequired = true, DefaultValue = "1")]
        public string Id
        {
            get { return (string)base[IdAttributeName]; }
            set { base[IdAttributeName] = value; }
        }

        /// <summary>
        /// Get or set the location of the beacon.
        /// </summary>
        [ConfigurationProperty(LocationElementName, IsRequired = true)]
        public LocationElement Location
        {
            get { return (LocationElement)base[LocationElementName]; }
            set { base[LocationElementName] = value; }
        }
    }
}
