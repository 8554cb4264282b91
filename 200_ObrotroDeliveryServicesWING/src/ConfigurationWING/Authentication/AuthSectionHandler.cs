/*
 * Exposes the authentication section's settings groups as a collection that the typed indexer
 * looks up by group name.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.WING.Authentication
{
    /// <summary>
    /// The WING authentication settings (section obrotro.deliveryservices/wing/authentication), in
    /// named <c>&lt;settingsGroup&gt;</c> elements.
    /// </summary>
    public class AuthSectionHandler : ConfigurationSection
    {
        /// <summary>
        /// An empty property name with IsDefaultCollection lets the settingsGroup elements sit
        /// directly inside the section, with no wrapping element.
        /// </summary>
        private const string SettingsGroupsPropertyName = "";

        [ConfigurationProperty(SettingsGroupsPropertyName, IsDefaultCollection = true)]
        public SettingsGroupElementCollection<SettingsGroupElement> SettingsGroups
        {
            get { return (SettingsGroupElementCollection<SettingsGroupElement>)this[SettingsGroupsPropertyName]; }
        }
    }
}
