/*
 * Changes passed to ISubscriptionsManager.UpdateSubscription: a new status, new properties and a
 * Merge flag.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class SubscriptionUpdateData
    {
        public string Status { get; set; }
        public SubscriptionProperties Properties { get; set; }
        public bool Merge { get; set; }
    }
}
