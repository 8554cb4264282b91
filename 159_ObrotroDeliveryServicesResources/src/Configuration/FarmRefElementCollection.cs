/*
 * Reads the farm child elements of a primaryFarmRefs or backupFarmRefs element as a BasicMap
 * collection keyed by string, and returns the farm names they hold.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// References to farms (of the WING farm set) by name, in their configured order.
    /// </summary>
    [ConfigurationCollection(typeof(FarmRefElement), AddItemName = "farm", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class FarmRefElementCollection : ConfigurationElementCollection<string, FarmRefElement>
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
            get { return "farm"; }
        }

        /// <summary>
        /// Builds a new list on each call, with one name for each entry that Entries returns, so a
        /// caller can change the list without touching the configuration.
        /// </summary>
        public List<string> GetFarmNames()
        {
            return Entries().Select(farmRef => farmRef.FarmName).ToList();
        }
    }
}
