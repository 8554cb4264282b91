/*
 * Reads the equivalentFarmSet child elements of an equivalentFarmSets element as a BasicMap
 * collection keyed by string, so the entries are listed directly, with no add, remove or clear
 * tags.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    [ConfigurationCollection(typeof(EquivalentFarmSetElement), AddItemName = "equivalentFarmSet", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class EquivalentFarmSetElementCollection : ConfigurationElementCollection<string, EquivalentFarmSetElement>
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        /// <summary>
        /// Kept equal to AddItemName above, because a BasicMap collection recognises its child
        /// elements by this name.
        /// </summary>
        protected override string ElementName
        {
            get { return "equivalentFarmSet"; }
        }
    }
}
