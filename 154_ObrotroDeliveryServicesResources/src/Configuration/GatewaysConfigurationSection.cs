using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// Section obrotro.deliveryservices/resourcesGateways: the gateways the store knows, and
    /// whether a request's token must have come through the same gateway as the request.
    /// </summary>
    public class GatewaysConfigurationSection : ConfigurationSection
    {
        private const string RequireTokenConsistencyAttribute = "requireTokenConsistency";
        private const string GatewaysElement = "gateways";

        [ConfigurationProperty(RequireTokenConsistencyAttribute, IsRequired = false, DefaultValue = true)]
        public bool RequireTokenConsistency
        {
            get { return (bool)this[RequireTokenConsistencyAttribute]; }
            set { this[RequireTokenConsistencyAttribute] = value; }
        }

        [ConfigurationProperty(GatewaysElement, IsRequired = false)]
        public GatewayElementCollection Gateways
        {
            get { return this[GatewaysElement] as GatewayElementCollection; }
        }
    }
}
