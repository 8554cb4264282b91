/*
 * Exposes the section's optimal gateway entries. The empty property name together with
 * IsDefaultCollection places the <optimalGatewayForFarms> entries directly inside the section
 * element, with no wrapper element.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// Section obrotro.deliveryservices/optimalGatewayForFarmsCollection.
    /// </summary>
    public class OptimalGatewayForFarmsConfigurationSection : ConfigurationSection
    {
        private const string OptimalGatewayForFarmsCollectionElement = "";

        [ConfigurationProperty(OptimalGatewayForFarmsCollectionElement, IsRequired = false, IsDefaultCollection = true)]
        public OptimalGatewayForFarmsElementCollection OptimalGatewayForFarmsCollection
        {
            get { return this[OptimalGatewayForFarmsCollectionElement] as OptimalGatewayForFarmsElementCollection; }
        }
    }
}
