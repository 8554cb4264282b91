/*
 * Reads the userFarmMapping child elements of a userFarmMappings element as a BasicMap collection
 * keyed by string.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    [ConfigurationCollection(typeof(UserSiteMappingElement), AddItemName = "userFarmMapping", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class UserSiteMappingElementCollection : ConfigurationElementCollection<string, UserSiteMappingElement>
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        /// <summary>
        /// Must stay equal to AddItemName above, because a BasicMap collection recognises its
        /// children by this name.
        /// </summary>
        protected override string ElementName
        {
            get { return "userFarmMapping"; }
        }
    }
}
