/*
 * String constants for subscription status values, matching the Status strings of SubscriptionInfo
 * and SubscriptionUpdateData. The two pending-unsubscribe values are marked Obsolete, so any
 * reference to them raises a compiler warning.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public static class SubscriptionStatus
    {
        public const string Unsubscribed = "unsubscribed";
        public const string Subscribed = "subscribed";
        public const string Pending = "pending";
        public const string Approved = "approved";
        public const string Denied = "denied";

        [System.Obsolete("Special handling of this value should be dropped")]
        public const string PendingUnsubscribe = "pendingUnsubscribe";

        [System.Obsolete("Special handling of this value should be dropped")]
        public const string SubscribedPendingUnsubscribe = "subscribedPendingUnsubscribe";
    }
}
