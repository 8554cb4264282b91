using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.WING.Resources
{
    /// <summary>
    /// The WING resources settings (section obrotro.deliveryservices/wing/resources), in named
    /// <c>&lt;settingsGroup&gt;</c> elements that also hold the provider chains.
    /// </summary>
    public class ResourcesSectionHandler : ConfigurationSection
    {
        private const string SettingsGroupsPropertyName = "";

        [ConfigurationProperty(SettingsGroupsPropertyName, IsDefaultCollection = true)]
        public SettingsGroupElementCollection<ResourcesSettingsGroupElement> SettingsGroups
        {
            get { return (SettingsGroupElementCollection<ResourcesSettingsGroupElement>)this[SettingsGroupsPropertyName]; }
        }
    }
}
