using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents the configuration for a ConfigurationElement.
    /// </summary>
    public class PluginElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the name element.
        /// </summary>
        private const string NameElementName = "name";

        /// <summary>
        /// Get or sets name.
        /// </summary>
        [ConfigurationProperty(NameElementName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Name
        {
            // The name is both the key and required, so a plug-in entry without one fails to load.
            // "_" only appears on plug-ins made in code.
            get { return (string) base[NameElementName]; }
            set { base[NameElementName] = value; }
        }
    }
}
