using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.WING
{
    /// <summary>
    /// The WING configurations of the application (section obrotro.deliveryservices/wing/wingConfigurations):
    /// each names the farm set, authentication and resources settings that make up one WING instance.
    /// </summary>
    public class WingConfigurationSectionHandler : ConfigurationSection
    {
        private const string ConfigurationsPropertyName = "";

        [ConfigurationProperty(ConfigurationsPropertyName, IsDefaultCollection = true)]
        public WingConfigurationElementCollection Configurations
        {
            get { return (WingConfigurationElementCollection)this[ConfigurationsPropertyName]; }
        }
    }
}
