/*
 * Configuration element with two required string attributes, "type" and "location", read through
 * static property descriptors; ExtensionElementCollection uses Type as each entry's key.
 */
using System.Configuration;

namespace Obrotro.Velbelia.Core
{
    internal class ExtensionElement : ConfigurationElement
    {
        /// <summary>
        /// Static descriptors are shared by all instances; the getters index the element's values
        /// with them rather than by attribute name.
        /// </summary>
        private static ConfigurationProperty s_propType = new ConfigurationProperty("type", typeof(string), null, ConfigurationPropertyOptions.IsRequired);

        private static ConfigurationProperty s_propLocation = new ConfigurationProperty("location", typeof(string), null, ConfigurationPropertyOptions.IsRequired);

        [ConfigurationProperty("type", IsRequired = true)]
        public string Type
        {
            get
            {
                return (string)this[s_propType];
            }
        }


        [ConfigurationProperty("location", IsRequired = true)]
        public string Location
        {
            get
            {
                return (string)this[s_propLocation];
            }
        }


    }
}
