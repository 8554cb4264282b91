/*
 * Subscription record returned by ISubscriptionsManager: its id, resource id, status string and
 * properties.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class SubscriptionInfo
    {
        public string SubscriptionId { get; set; }
        public string ResourceId { get; set; }
        public string Status { get; set; }
        public SubscriptionProperties Properties { get; set; }
    }
}
