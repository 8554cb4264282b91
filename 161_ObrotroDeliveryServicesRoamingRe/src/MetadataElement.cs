using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents the metadata of an account or of an annotated service record.
    /// </summary>
    public class MetadataElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the plugins element.
        /// </summary>
        private const string PluginsElementName = "plugins";

        /// <summary>
        /// Name of the trust settings element.
        /// </summary>
        private const string TrustSettingsElementName = "trustSettings";

        /// <summary>
        /// Name of the properties element.
        /// </summary>
        private const string PropertiesElementName = "properties";

        /// <summary>
        /// Get or set the plug-ins.
        /// </summary>
        [ConfigurationProperty(PluginsElementName, IsRequired = false)]
        public PluginElementCollection Plugins
        {
            get { return (PluginElementCollection)base[PluginsElementName]; }
            set { base[PluginsElementName] = value; }
        }

        /// <summary>
        /// Get or set the trust settings.
        /// </summary>
        [ConfigurationProperty(TrustSettingsElementName, IsRequired = false)]
        public TrustSettingElementCollection TrustSettings
        {
            get { return (TrustSettingElementCollection)base[TrustSettingsElementName]; }
            set { base[TrustSettingsElementName] = value; }
        }

        /// <summary>
        /// Get or set the simple name and value properties.
        /// </summary>
        [ConfigurationProperty(PropertiesElementName, IsRequired = false)]
        public SimplePropertyElementCollection SimpleProperties
        {
            get { return (SimplePropertyElementCollection)base[PropertiesElementName]; }
            set { base[PropertiesElementName] = value; }
        }
    }
}
