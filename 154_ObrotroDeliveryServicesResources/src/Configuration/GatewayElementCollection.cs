/*
 * Collects the gateway entries of the gateways configuration, each one read from an element named
 * by ElementName.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// The gateways, keyed by name.
    /// </summary>
    [ConfigurationCollection(typeof(GatewayElement), AddItemName = "gateway")]
    public class GatewayElementCollection : ConfigurationElementCollection<string, GatewayElement>
    {
        protected override string ElementName
        {
            get { return "gateway"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            // BasicMap lists entries directly as <gateway> elements, with no add, remove or clear
            // directives.
            get { return ConfigurationElementCollectionType.BasicMap; }
        }
    }
}
