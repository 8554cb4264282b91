using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a collection of LocationElement configuration elements.
    /// </summary>
    [ConfigurationCollection(typeof(LocationElement), AddItemName = LocationElementName)]
    public class LocationElementCollection : ConfigurationElementCollection<string, LocationElement>
    {
        /// <summary>
        /// Name of the element of each item.
        /// </summary>
        private const string LocationElementName = "location";
    }
}
