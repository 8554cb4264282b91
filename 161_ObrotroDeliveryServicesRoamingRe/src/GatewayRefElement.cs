using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a service record's reference to a gateway of the gateways element.
    /// </summary>
    public class GatewayRefElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the refId attribute.
        /// </summary>
        private const string RefIdAttributeName = "refId";

        /// <summary>
        /// Name of the default attribute.
        /// </summary>
        private const string DefaultAttributeName = "default";

        /// <summary>
        /// Get or set the id of the referenced gateway.
        /// </summary>
        [ConfigurationProperty(RefIdAttributeName, IsKey = true, IsRequired = true, DefaultValue = "1")]
        public string RefId
        {
            get { return (string)base[RefIdAttributeName]; }
            set { base[RefIdAttributeName] = value; }
        }

        /// <summary>
        /// Get or set whether the gateway is the service's default one.
        /// </summary>
        [ConfigurationProperty(DefaultAttributeName, IsRequired = false, DefaultValue = "false")]
        public bool Default
        {
            get { return (bool)base[DefaultAttributeName]; }
            set { base[DefaultAttributeName] = value; }
        }
    }
}
