namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Represents a configuration section containing multiple persistent dictionaries configurations
    /// </summary>
    public class PersistentDictionariesConfigSection : ConfigurationSection
    {
        #region Private Constants

        /// <summary> Name of the dictionaries configuration collection property.</summary>
        private const string DictionariesCollectionName = "dictionaries";

        #endregion

        /// <summary>
        /// Gets the collection of dictionary elements
        /// </summary>
        [ConfigurationProperty(DictionariesCollectionName, IsDefaultCollection = true, IsRequired = true)]
        public PersistentDictionaryCollection Dictionaries
        {
            // IsDefaultCollection lets dictionary entries sit directly under the section, with no
            // wrapping "dictionaries" element.
            get { return this[DictionariesCollectionName] as PersistentDictionaryCollection; }
        }

        /// <summary>
        /// Gets a value indicating whether this System.Configuration.ConfigurationSection instance is read only.
        /// </summary>
        /// <returns> true if the section is read only; otherwise, false.</returns>
        public override bool IsReadOnly()
        {
            // Returning false lets properties be set after the section has been loaded; a
            // read-only element throws when a property is set.
            return false;
        }

        /// <summary>
        /// Gets a <see cref="PersistentDictionariesConfigSection"/> from the configuration file.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns>A <see cref="PersistentDictionariesConfigSection"/></returns>
        public static PersistentDictionariesConfigSection GetSection(string sectionName)
        {
            // Returns null when no section has this name or the registered section is of another
            // type, so callers must check for null.
            return ConfigurationManager.GetSection(sectionName) as PersistentDictionariesConfigSection;
        }
    }
}
