using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// A resources WING configuration: its name, the WING configuration (of the wing section) that it
    /// uses, and the mappings of users to farm sets.
    /// </summary>
    public class ResourcesWingElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string WingConfigurationNameAttribute = "wingConfigurationName";
        private const string UserFarmMappingsElement = "userFarmMappings";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(WingConfigurationNameAttribute, IsRequired = true)]
        public string WingConfigurationName
        {
            get { return (string)this[WingConfigurationNameAttribute]; }
            set { this[WingConfigurationNameAttribute] = value; }
        }

        [ConfigurationProperty(UserFarmMappingsElement, IsRequired = false)]
        public UserSiteMappingElementCollection UserSiteMappingsElement
        {
            get { return (UserSiteMappingElementCollection)this[UserFarmMappingsElement]; }
        }
    }
}
