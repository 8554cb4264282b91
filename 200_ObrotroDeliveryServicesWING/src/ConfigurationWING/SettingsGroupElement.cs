/*
 * Holds one named set of key/value settings, written as add elements directly inside the group
 * element. It turns them into a plain dictionary for any consumer of IDictionaryProvider.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Configuration.WING
{
    /// <summary>
    /// A named group of WING settings, <c>&lt;add key="..." value="..."/&gt;</c> each, handed to WING
    /// as its configuration settings (e.g. Farm1="server,Name:Farm1,XMLPort:80").
    /// </summary>
    public class SettingsGroupElement : ConfigurationElement, IDictionaryProvider
    {
        private const string NamePropertyName = "name";
        /// <summary>
        /// An empty name with IsDefaultCollection puts the add elements straight under the group
        /// element rather than inside a child element.
        /// </summary>
        private const string SettingsPropertyName = "";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(SettingsPropertyName, IsDefaultCollection = true)]
        public KeyValueConfigurationCollection Settings
        {
            get { return (KeyValueConfigurationCollection)this[SettingsPropertyName]; }
        }

        public IDictionary<string, string> ToDictionary()
        {
            // Builds a new dictionary on each call, one entry per key in AllKeys, so changing the
            // result does not change the configuration. Each value is fetched again through the
            // collection's indexer by its key.
            return Settings.AllKeys.ToDictionary(key => key, key => Settings[key].Value);
        }
    }
}
