namespace Obrotro.DeliveryServices.SubscriptionsStoreService.PerformanceCounters
{
    /// <summary>
    /// Constants for performance counters for the subscription store.
    /// </summary>
    public static class CounterConstants
    {
        /// <summary>
        /// The performance counter category for the subscription store
        /// </summary>
        public static readonly string Category = "Obrotro Subscription Store";

        /// <summary>
        /// The name of the performance counter that monitors number of subscriptions.
        /// </summary>
        public static readonly string SubscriptionEntriesCounter = "Subscription Entries Count (including unpurged deleted records)";
    }
}
