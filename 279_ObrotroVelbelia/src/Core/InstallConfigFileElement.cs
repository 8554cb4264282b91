/*
 * Configuration element with two required string attributes, "name" and "location", read through
 * static property descriptors; InstallConfigFileElementCollection keys its entries by Name.
 */
using System.Configuration;
namespace Obrotro.Velbelia.Core
{
    internal class InstallConfigFileElement : ConfigurationElement
    {
        /// <summary>
        /// Shared static descriptors; each getter reads the element's value through its descriptor
        /// rather than through the attribute name string.
        /// </summary>
        private static ConfigurationProperty s_propName = new ConfigurationProperty("name", typeof(string), null, ConfigurationPropertyOptions.IsRequired);

        private static ConfigurationProperty s_propLocation = new ConfigurationProperty("location", typeof(string), null, ConfigurationPropertyOptions.IsRequired);

        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get
            {
                return (string)this[s_propName];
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
