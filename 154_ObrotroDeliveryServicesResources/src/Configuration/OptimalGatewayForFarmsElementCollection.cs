/*
 * Collects the optimal gateway entries, each one read from an <optimalGatewayForFarms> element.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// The optimal gateway entries in configuration order; each entry is its own key.
    /// </summary>
    [ConfigurationCollection(typeof(OptimalGatewayForFarmsElement), AddItemName = "optimalGatewayForFarms")]
    public class OptimalGatewayForFarmsElementCollection : ConfigurationElementCollection<OptimalGatewayForFarmsElement, OptimalGatewayForFarmsElement>
    {
        protected override OptimalGatewayForFarmsElement GetElementKey(OptimalGatewayForFarmsElement element)
        {
            // Returning the element itself means that no single attribute serves as the key, so
            // entries need no unique name.
            return element;
        }

        protected override string ElementName
        {
            get { return "optimalGatewayForFarms"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            // BasicMap reads entries as elements named by ElementName, with no add, remove or
            // clear directives.
            get { return ConfigurationElementCollectionType.BasicMap; }
        }
    }
}
