/*
 * Publishes each subscription store's subscription count as a 64-bit performance counter instance.
 * RecordSubscriptionCount fetches the store's counter from a static cache, building it on first
 * need under the subscription store category with an adjusted instance name, then sets its value.
 * CreateCounterCreationData supplies the counter definitions that the installer registers with the
 * category.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.SubscriptionsStoreService.PerformanceCounters
{
    /// <summary>
    /// Counters for monitoring subscription store.
    /// </summary>
    public class SubscriptionsCounter
    {
        /// <summary>
        /// Records the subscription count. 
        /// </summary>
        /// <param name="storeName">Name of the store.</param>
        /// <param name="count">The number of subscriptions in store.</param>
        public static void RecordSubscriptionCount(string storeName, long count)
        {
            // The store name, not the adjusted instance name, is the cache key, so
            // CreateSubscriptionEntriesCounter only runs when no counter is cached for that name.
            storeSubscriptionsCounters.GetOrCreate(storeName, CreateSubscriptionEntriesCounter).SetValue(count);
        }

        internal static CounterCreationData[] CreateCounterCreationData()
        {
            return Int64ItemsCounter.CreateCounterCreationData(CounterConstants.SubscriptionEntriesCounter);
        }

        private static Int64ItemsCounter CreateSubscriptionEntriesCounter(string storeName)
        {
            string instanceName = GetValidInstanceName(storeName);
            return new Int64ItemsCounter(CounterConstants.Category, CounterConstants.SubscriptionEntriesCounter, instanceName);
        }

        /// <summary>
        /// Gets the name of the valid instance.
        /// </summary>
        /// <param name="instanceName">Name of the instance.</param>
        private static string GetValidInstanceName(string instanceName)
        {
            string validInstanceName = instanceName;

            // Null or empty names become "_", and names over MaxInstanceNameLength are cut to that
            // length, so a name one character too long loses its last character.
            if (string.IsNullOrEmpty(validInstanceName))
            {
                validInstanceName = "_";
            }
            else if (validInstanceName.Length > CounterInstanceBase.MaxInstanceNameLength)
            {
                validInstanceName = validInstanceName.Substring(0, CounterInstanceBase.MaxInstanceNameLength);
            }

            return validInstanceName;
        }

        /// <summary>
        /// Static and shared by every caller in the process.
        /// </summary>
        private static readonly SetOnceCache<string, Int64ItemsCounter> storeSubscriptionsCounters = new SetOnceCache<string, Int64ItemsCounter>();
    }
}
