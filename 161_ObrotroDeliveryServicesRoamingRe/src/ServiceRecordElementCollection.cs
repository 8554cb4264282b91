using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a collection of ServiceRecordElement configuration elements.
    /// </summary>
    [ConfigurationCollection(typeof(ServiceRecordElement), AddItemName = ServiceRecordElementName)]
    public class ServiceRecordElementCollection : ConfigurationElementCollection<string, ServiceRecordElement>
    {
        /// <summary>
        /// Name of the element of each item.
        /// </summary>
        private const string ServiceRecordElementName = "serviceRecord";
    }
}
