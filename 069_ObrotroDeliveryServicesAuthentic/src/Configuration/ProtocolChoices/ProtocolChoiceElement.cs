/*
 * Maps one protocol entry of the protocolChoices section: a name used as its key, an enabled flag,
 * a required relative URL and an optional name-value properties list. ProtocolChoiceSettings
 * copies these into a ProtocolChoiceSettings object, which ProtocolChoicesSection stores under the
 * entry's name.
 */
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices.Settings;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices
{
    /// <summary>
    /// A protocol choice: &lt;add name="ExplicitForms" enabled="true" relativeUrl="ExplicitAuth/Login"&gt;.
    /// </summary>
    public class ProtocolChoiceElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";

        private const string EnabledPropertyName = "enabled";

        private const string RelativeUrlPropertyName = "relativeUrl";

        private const string PropertiesPropertyName = "properties";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return this[NamePropertyName] as string; }
            set { this[NamePropertyName] = value; }
        }

        /// <summary>
        /// An entry that leaves out the enabled attribute counts as enabled.
        /// </summary>
        [ConfigurationProperty(EnabledPropertyName, IsRequired = false, DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        [ConfigurationProperty(RelativeUrlPropertyName, IsRequired = true)]
        public string RelativeUrl
        {
            get { return this[RelativeUrlPropertyName] as string; }
            set { this[RelativeUrlPropertyName] = value; }
        }

        [ConfigurationProperty(PropertiesPropertyName, IsRequired = false)]
        public NameValueConfigurationCollection ChoiceProperties
        {
            get { return this[PropertiesPropertyName] as NameValueConfigurationCollection; }
        }

        /// <summary>
        /// A new object and dictionary are built on every read, so callers never share one
        /// instance.
        /// </summary>
        public IProtocolChoiceSettings ProtocolChoiceSettings
        {
            get
            {
                // Each property becomes one dictionary entry; for example, add
                // name="requestFilter" value="F" gives Properties["requestFilter"] == "F". An
                // empty properties list gives an empty dictionary.
                return new ProtocolChoiceSettings
                {
                    IsEnabled = Enabled,
                    RelativeUrl = RelativeUrl,
                    Properties = ChoiceProperties.Cast<NameValueConfigurationElement>().ToDictionary(property => property.Name, property => property.Value)
                };
            }
        }
    }
}
