using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// Section obrotro.deliveryservices/resourcesCommon: the store's resources WING configurations,
    /// each naming the WING configuration it uses and the farms each group of users sees.
    /// </summary>
    public class ResourcesCommonConfigurationSectionHandler : ConfigurationSection
    {
        private const string ResourcesWingConfigurationsElement = "resourcesWingConfigurations";

        [ConfigurationProperty(ResourcesWingConfigurationsElement, IsRequired = true)]
        public ResourcesWingElementCollection ResourcesWingConfigurations
        {
            get { return (ResourcesWingElementCollection)this[ResourcesWingConfigurationsElement]; }
        }
    }
}
