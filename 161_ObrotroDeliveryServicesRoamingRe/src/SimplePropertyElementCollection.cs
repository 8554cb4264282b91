using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a collection of SimplePropertyElement configuration elements.
    /// </summary>
    [ConfigurationCollection(typeof(SimplePropertyElement), AddItemName = SimplePropertyElementName)]
    public class SimplePropertyElementCollection : ConfigurationElementCollection<string, SimplePropertyElement>
    {
        /// <summary>
        /// Name of the element of each item.
        /// </summary>
        private const string SimplePropertyElementName = "property";
    }
}
