using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents the configuration for a ConfigurationElement.
    /// </summary>
    public class SimplePropertyElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the name element.
        /// </summary>
        private const string NameElementName = "name";

        /// <summary>
        /// Name of the value element.
        /// </summary>
        private const string ValueElementName = "value";

        /// <summary>
        /// Get or sets name.
        /// </summary>
        [ConfigurationProperty(NameElementName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Name
        {
            // This is a required key: an entry without a name fails to load, and "_" only shows on
            // elements created in code.
            get { return (string)base[NameElementName]; }
            set { base[NameElementName] = value; }
        }

        /// <summary>
        /// Get or sets value.
        /// </summary>
        [ConfigurationProperty(ValueElementName, IsKey = false, IsRequired = true, DefaultValue = "")]
        public string Value
        {
            // Required as an attribute, but an explicit value="" is accepted and reads as an empty
            // string.
            get { return (string) base[ValueElementName]; }
            set { base[ValueElementName] = value; }
        }
    }
}
