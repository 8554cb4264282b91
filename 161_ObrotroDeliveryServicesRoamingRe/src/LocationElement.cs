using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a location (an address) in the roaming records configuration.
    /// </summary>
    public class LocationElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the path attribute.
        /// </summary>
        private const string PathAttributeName = "path";

        /// <summary>
        /// Get or set the path of the location.
        /// </summary>
        [ConfigurationProperty(PathAttributeName, IsKey = true, IsRequired = true, DefaultValue = "")]
        public string Path
        {
            get { return (string)base[PathAttributeName]; }
            set { base[PathAttributeName] = value; }
        }
    }
}
