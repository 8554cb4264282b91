using System.Collections.Generic;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Model
{
    /// <summary>
    /// The persistent dictionary settings of each subscriptions store, by store (service control) name.
    /// </summary>
    public class SubscriptionStoresSettings
    {
        public SubscriptionStoresSettings(IDictionary<string, PersistentDictionarySettings> dictionarySettings)
        {
            DictionarySettings = dictionarySettings;
        }

        public IDictionary<string, PersistentDictionarySettings> DictionarySettings { get; private set; }
    }
}
