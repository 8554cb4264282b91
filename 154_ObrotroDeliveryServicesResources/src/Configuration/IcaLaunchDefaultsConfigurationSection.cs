/*
 * Exposes two optional string attributes of a configuration section as read-write properties, each
 * backed by the base section's indexer under its attribute name.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// Section obrotro.deliveryservices/icaLaunchDefaults: the client type and ICA template a
    /// launch uses when the request names none.
    /// </summary>
    public class IcaLaunchDefaultsConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Each constant names the attribute in its property's declaration and in its indexer
        /// lookups, so one edit renames both.
        /// </summary>
        private const string ClientTypeAttribute = "clientType";
        private const string TemplateNameAttribute = "templateName";

        /// <summary>
        /// Not required, so a section without this attribute still loads.
        /// </summary>
        [ConfigurationProperty(ClientTypeAttribute, IsRequired = false)]
        public string ClientType
        {
            get { return this[ClientTypeAttribute] as string; }
            set { this[ClientTypeAttribute] = value; }
        }

        [ConfigurationProperty(TemplateNameAttribute, IsRequired = false)]
        public string TemplateName
        {
            get { return this[TemplateNameAttribute] as string; }
            set { this[TemplateNameAttribute] = value; }
        }
    }
}
