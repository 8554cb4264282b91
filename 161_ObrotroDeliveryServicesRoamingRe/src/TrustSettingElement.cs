using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents the configuration for a ConfigurationElement.
    /// </summary>
    public class TrustSettingElement : ConfigurationElement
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
        /// Get or set the Name of the trust setting.
        /// </summary>
        [ConfigurationProperty(NameElementName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Name
        {
            // Required key, so the "_" default only appears on settings built in code.
            get { return (string)base[NameElementName]; }
            set { base[NameElementName] = value; }
        }

        /// <summary>
        /// Get or set the setting value for this specific trust setting.
        /// </summary>
        [ConfigurationProperty(ValueElementName, IsKey = false, IsRequired = true, DefaultValue = "No")]
        [EnumValidator(typeof(TrustValue))]
        public TrustValue Value
        {
            // The "No" default is parsed as a TrustValue name, so that member has to keep this
            // name. A setting read from a file still has to give a value, because the attribute is
            // required.
            get { return (TrustValue)base[ValueElementName]; }
            set { base[ValueElementName] = value; }
        }
    }

}
