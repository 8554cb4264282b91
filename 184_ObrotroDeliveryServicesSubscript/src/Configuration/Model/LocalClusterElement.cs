/*
 * Exposes two required child elements, a persistent dictionary element and a replication element,
 * read through the ConfigurationElement indexer.
 */
using System.Configuration;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    /// <summary>
    /// The local cluster: where the synchronisation state is kept and how its servers notify each other.
    /// </summary>
    public class LocalClusterElement : ConfigurationElement
    {
        /// <summary>
        /// Each name is both the XML element name and the indexer key, so an attribute and its
        /// getter must use the same constant.
        /// </summary>
        private const string DataStorePropertyName = "dataStore";
        private const string NotificationPropertyName = "notification";

        /// <summary>
        /// Because IsRequired is set, configuration loading raises an error when this child element
        /// is absent.
        /// </summary>
        [ConfigurationProperty(DataStorePropertyName, IsRequired = true)]
        public PersistentDictionaryElement DataStore
        {
            // Read-only; the indexer's object is cast to the declared element type.
            get { return (PersistentDictionaryElement)this[DataStorePropertyName]; }
        }

        [ConfigurationProperty(NotificationPropertyName, IsRequired = true)]
        public ReplicationElement Notification
        {
            get { return (ReplicationElement)this[NotificationPropertyName]; }
        }
    }
}
