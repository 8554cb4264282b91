/*
 * Holds InstallConfigFileElement entries as an add/remove/clear map keyed by each element's "name"
 * attribute. The base ConfigurationElementCollection stores them, and this class supplies
 * creation, the key and a typed index accessor.
 */
using System.Configuration;

namespace Obrotro.Velbelia.Core
{
    /// <summary>
    /// A collection of available installation configurations
    /// </summary>
    [ConfigurationCollection(typeof(InstallConfigFileElement), CollectionType= ConfigurationElementCollectionType.AddRemoveClearMap)]
    internal class InstallConfigFileElementCollection : ConfigurationElementCollection
    {

        /// <summary>
        /// Left empty because the collection itself carries no attributes, only child entries.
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
        /// The setter removes any existing element at the index first, so assigning replaces that
        /// entry instead of shifting later ones.
        /// </summary>
        public InstallConfigFileElement this[int index]
        {

            get
            {
                return (InstallConfigFileElement)BaseGet(index);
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


        protected override ConfigurationElement CreateNewElement()
        {
            return new InstallConfigFileElement();
        }

        /// <summary>
        /// Entries sharing a "name" map to the same key.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as InstallConfigFileElement).Name;
        }
    }
}
