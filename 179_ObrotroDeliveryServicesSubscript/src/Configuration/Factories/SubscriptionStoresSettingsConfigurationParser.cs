/*
 * Looks up a configuration section by path and requires it to be a
 * PersistentDictionariesConfigSection. It wraps that section's dictionary settings in a
 * SubscriptionStoresSettings. A missing section, or one of another type, ends in a
 * ConfigurationErrorsException.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Model;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Factories
{
    /// <summary>
    /// Reads the subscriptions stores' dictionaries (one named dictionary a store) from the configuration.
    /// </summary>
    public class SubscriptionStoresSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/subscriptionStores";

        private readonly string sectionPath;

        public SubscriptionStoresSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        public SubscriptionStoresSettingsConfigurationParser(string sectionPath)
        {
            // A null or empty path falls back to the default, so both constructors then read the
            // same section.
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public SubscriptionStoresSettings CreateSubscriptionStoresSettings()
        {
            // The as cast gives null both when nothing is at the path and when the section there
            // has another type, so both cases reach the same exception.
            var section = ConfigurationUtil.GetSection(sectionPath) as PersistentDictionariesConfigSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format("The section {0} of type {1} is missing.", sectionPath, typeof(PersistentDictionariesConfigSection).FullName));
            }

            return new SubscriptionStoresSettings(section.Dictionaries.PersistentDictionarySettingsDictionary);
        }
    }
}
