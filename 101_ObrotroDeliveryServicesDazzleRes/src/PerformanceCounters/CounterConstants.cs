/*
 * Names the performance counter category and one counter per subscription manager member;
 * CountersInstaller creates them and MonitoringSubscriptionManager writes to them, so both must
 * use the same strings.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters
{
    public static class CounterConstants
    {
        public const string Category = "Obrotro Resource Subscription";
        public const string CounterDispose = "Dispose";
        public const string CounterEnabled = "Enabled";
        public const string CounterSaveChanges = "SaveChanges";
        /// <summary>
        /// Shared by both GetSubscriptions overloads.
        /// </summary>
        public const string CounterGetSubscriptions = "GetSubscriptions";
        public const string CounterGetSubscription = "GetSubscription";
        public const string CounterAddSubscriptions = "AddSubscriptions";
        public const string CounterRemoveSubscriptions = "RemoveSubscriptions";
        /// <summary>
        /// Shared by both UpdateSubscription overloads.
        /// </summary>
        public const string CounterUpdateSubscription = "UpdateSubscription";
    }
}
