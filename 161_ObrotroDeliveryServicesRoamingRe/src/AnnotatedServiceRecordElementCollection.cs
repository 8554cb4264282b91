using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a collection of AnnotatedServiceRecordElement configuration elements.
    /// </summary>
    [ConfigurationCollection(typeof(AnnotatedServiceRecordElement), AddItemName = AnnotatedServiceRecordElementName)]
    public class AnnotatedServiceRecordElementCollection : ConfigurationElementCollection<string, AnnotatedServiceRecordElement>
    {
        /// <summary>
        /// Name of the element of each item.
        /// </summary>
        private const string AnnotatedServiceRecordElementName = "annotatedServiceRecord";
    }
}
