using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// Section obrotro.deliveryservices/resourcesService: the identity of this resources service;
    /// its id is set to a new GUID when the store is deployed.
    /// </summary>
    public class ResourcesServiceSection : ConfigurationSection
    {
        private const string IdAttribute = "id";

        [ConfigurationProperty(IdAttribute, IsRequired = false)]
        public string Id
        {
            get { return this[IdAttribute] as string; }
            set { this[IdAttribute] = value; }
        }
    }
}
