using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents the internal and external beacons.
    /// </summary>
    public class BeaconsElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the internal element.
        /// </summary>
        private const string InternalElementName = "internal";

        /// <summary>
        /// Name of the external element.
        /// </summary>
        private const string ExternalElementName = "external";

        /// <summary>
        /// Get or set the beacons reachable only from inside the network.
        /// </summary>
        [ConfigurationProperty(InternalElementName, IsRequired = false)]
        public BeaconElementCollection Internal
        {
            get { return (BeaconElementCollection)base[InternalElementName]; }
            set { base[InternalElementName] = value; }
        }

        /// <summary>
        /// Get or set the beacons reachable from outside the network.
        /// </summary>
        [ConfigurationProperty(ExternalElementName, IsRequired = false)]
        public BeaconElementCollection External
        {
            get { return (BeaconElementCollection)base[ExternalElementName]; }
            set { base[ExternalElementName] = value; }
        }
    }
}
