/*
 * Reads the resourcesWingConfiguration child elements of the resourcesWingConfigurations element
 * as a BasicMap collection keyed by string, listed directly with no add, remove or clear tags.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    [ConfigurationCollection(typeof(ResourcesWingElement), AddItemName = "resourcesWingConfiguration", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class ResourcesWingElementCollection : ConfigurationElementCollection<string, ResourcesWingElement>
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        /// <summary>
        /// Kept equal to AddItemName above, because a BasicMap collection matches its children by
        /// this name.
        /// </summary>
        protected override string ElementName
        {
            get { return "resourcesWingConfiguration"; }
        }
    }
}
