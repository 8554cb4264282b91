using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a collection of GatewayRefElement configuration elements.
    /// </summary>
    [ConfigurationCollection(typeof(GatewayRefElement), AddItemName = GatewayRefElementName)]
    public class GatewayRefElementCollection : ConfigurationElementCollection<string, GatewayRefElement>
    {
        /// <summary>
        /// Name of the element of each item.
        /// </summary>
        private const string GatewayRefElementName = "gateway";
    }
}
