/*
 * Names the counter category and its counters. The installer and the metrics class share these
 * names, so both address the same counters.
 */
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters
{
    public class PerformanceCounterConstants
    {
        public const string Category = "Obrotro Subscription Store Synchronization";
        public const string SubscriptionsSynchronisingCounter = "Subscriptions Store Synchronizing";
        public const string SubscriptionsSynchronisedCounter = "Number Subscriptions Synchronized";
        public const string SubscriptionsFoundCounter = "Number Subscriptions Transferred";
    }
}
