using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a collection of BeaconElement configuration elements.
    /// </summary>
    [ConfigurationCollection(typeof(BeaconElement), AddItemName = BeaconElementName)]
    public class BeaconElementCollection : ConfigurationElementCollection<string, BeaconElement>
    {
        /// <summary>
        /// Name of the element of each item.
        /// </summary>
        private const string BeaconElementName = "beacon";
    }
}
