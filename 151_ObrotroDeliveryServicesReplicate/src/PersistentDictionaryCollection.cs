namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;

    using Obrotro.DeliveryServices.Configuration.Abstractions;

    /// <summary>
    /// Represents a collection of dictionary elements.
    /// </summary>
    [ConfigurationCollection(typeof(PersistentDictionaryElement))]
    public class PersistentDictionaryCollection : ConfigurationElementCollection<string, PersistentDictionaryElement>
    {
        /// <summary>
        /// The collection of persistent dictionary settings.
        /// </summary>
        private IDictionary<string, PersistentDictionarySettings> persistentDictionarySettingsDictionary;
        
        /// <summary>Gets the persistent dictionary element with the specified key.</summary>
        /// <param name="key">The dictionary key of the required persistent dictionary element.</param>
        /// <returns>A <see cref="PersistentDictionaryElement"/> that is the configuration element of the persisted dictionary with the specified index.</returns>
        public new PersistentDictionaryElement this[string key]
        {
            // BaseGet returns null when no element has this key, and the cast passes that null
            // through.
            get { return (PersistentDictionaryElement)BaseGet(key); }
        }

        /// <summary>
        /// Gets the dictionary mapping of persistent dictionary names to their configured settings
        /// </summary>
        public IDictionary<string, PersistentDictionarySettings> PersistentDictionarySettingsDictionary
        {
            get
            {
                // Built once on first read and cached, so elements added or removed afterwards
                // never show up here.
                if (persistentDictionarySettingsDictionary == null)
                {
                    BuildDictionary();
                }

                return persistentDictionarySettingsDictionary;
            }
        }

        /// <summary>
        /// Builds a mapping between persistent dictionary names and their configuration settings.
        /// </summary>
        private void BuildDictionary()
        {
            // ToDictionary throws on a duplicate or null name and uses case-sensitive string keys,
            // so "Orders" and "orders" are different entries. Each value is the element's own
            // cached settings object, not a copy.
            this.persistentDictionarySettingsDictionary = this
                .Cast<PersistentDictionaryElement>()
                .ToDictionary(pdElement => pdElement.Name, pdElement => pdElement.PersistentDictionarySettings);
        }
    }
}
