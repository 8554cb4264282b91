using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a collection of GatewayElement configuration elements.
    /// </summary>
    [ConfigurationCollection(typeof(GatewayElement), AddItemName = GatewayElementName)]
    public class GatewayElementCollection : ConfigurationElementCollection<string, GatewayElement>
    {
        /// <summary>
        /// Name of the element of each item.
        /// </summary>
        private const string GatewayElementName = "gateway";
    }
}
