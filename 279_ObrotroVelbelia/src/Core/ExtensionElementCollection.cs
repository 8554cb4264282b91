/*
 * Holds ExtensionElement entries as an add/remove/clear map keyed by each element's "type"
 * attribute, with lookup by index or by that type string. The base ConfigurationElementCollection
 * does the storage, and this class only supplies element creation, the key and typed indexers.
 */
using System.Configuration;

namespace Obrotro.Velbelia.Core
{
    /// <summary>
    /// A collection of mappings between VELBELIA extension points and VELBELIA extension implementations.
    /// </summary>
    [ConfigurationCollection(typeof(ExtensionElement), CollectionType= ConfigurationElementCollectionType.AddRemoveClearMap)]
    internal class ExtensionElementCollection : ConfigurationElementCollection
    {

        /// <summary>
        /// Empty on purpose: the collection element declares no attributes of its own, only child
        /// entries.
        /// </summary>
        private static ConfigurationPropertyCollection m_properties=new ConfigurationPropertyCollection();

        protected override ConfigurationPropertyCollection Properties
        {
            get { return m_properties; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.AddRemoveClearMap;
            }
        }
        /// <summary>
        /// The setter removes any element already at the index before inserting, so the entry is
        /// replaced in place rather than pushed down one position.
        /// </summary>
        public ExtensionElement this[int index]
        {

            get
            {
                return (ExtensionElement)BaseGet(index);
            }
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Hides the base string indexer; the name must match an element's Type, since that is the
        /// key GetElementKey returns.
        /// </summary>
        public new ExtensionElement this[string name]
        {
            get { return (ExtensionElement)BaseGet(name); }
        }



        protected override ConfigurationElement CreateNewElement()
        {
            return new ExtensionElement();
        }

        /// <summary>
        /// Keys must be unique within the map, so two entries with the same "type" address the same
        /// slot.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as ExtensionElement).Type;
        }
    }
}
