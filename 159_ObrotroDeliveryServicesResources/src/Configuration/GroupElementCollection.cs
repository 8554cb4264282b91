/*
 * Reads the group child elements of a groups element as a BasicMap collection keyed by string, and
 * returns the sids of those groups.
 */
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    [ConfigurationCollection(typeof(GroupElement), AddItemName = "group", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class GroupElementCollection : ConfigurationElementCollection<string, GroupElement>
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        /// <summary>
        /// Must match AddItemName above, because a BasicMap collection finds its children by this
        /// name.
        /// </summary>
        protected override string ElementName
        {
            get { return "group"; }
        }

        /// <summary>
        /// The sids of the groups.
        /// </summary>
        public string[] GetSids()
        {
            // Returns one sid for each entry that Entries returns, in the same order. Sids are not
            // deduplicated, so two groups with the same sid put it in the array twice.
            return Entries().Select(group => group.Sid).ToArray();
        }
    }
}
