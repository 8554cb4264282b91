using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents the configuration for a ConfigurationElement.
    /// </summary>
    public class GroupElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the name attribute.
        /// </summary>
        private const string NameAttributeName = "name";

        /// <summary>
        /// Name of the sid attribute.
        /// </summary>
        private const string SidAttributeName = "sid";

        /// <summary>
        /// Get or sets sid.
        /// </summary>
        [ConfigurationProperty(SidAttributeName, IsKey = true, IsRequired = false, DefaultValue = "_")]
        public string Sid
        {
            // Not required, so a group with no sid reads as "_", and every such group has that
            // same key value.
            get { return (string)base[SidAttributeName]; }
            set { base[SidAttributeName] = value; }
        }

        /// <summary>
        /// Get or sets name.
        /// </summary>
        [ConfigurationProperty(NameAttributeName, IsKey = false, IsRequired = false, DefaultValue = "_")]
        public string Name
        {
            // A missing name also reads as "_", whether or not a sid is given.
            get { return (string)base[NameAttributeName]; }
            set { base[NameAttributeName] = value; }
        }
    }
}
