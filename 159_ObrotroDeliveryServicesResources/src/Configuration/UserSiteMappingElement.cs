/*
 * Reads one userFarmMapping element: a required name that serves as its key, plus required groups
 * and equivalentFarmSets collections.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// A mapping of users to farms: the users of all the groups named see the equivalent farm sets
    /// listed.
    /// </summary>
    public class UserSiteMappingElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string GroupsElement = "groups";
        private const string EquivalentFarmSetsElementName = "equivalentFarmSets";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        /// <summary>
        /// Required, so loading the configuration fails when a mapping has no groups element.
        /// </summary>
        [ConfigurationProperty(GroupsElement, IsRequired = true)]
        public GroupElementCollection Groups
        {
            get { return (GroupElementCollection)this[GroupsElement]; }
        }

        /// <summary>
        /// The property is named EquivalentFarmSetsElement, but it reads the equivalentFarmSets
        /// tag. It is required too, so a mapping with no farm sets fails to load.
        /// </summary>
        [ConfigurationProperty(EquivalentFarmSetsElementName, IsRequired = true)]
        public EquivalentFarmSetElementCollection EquivalentFarmSetsElement
        {
            get { return (EquivalentFarmSetElementCollection)this[EquivalentFarmSetsElementName]; }
        }
    }
}
