/*
 * Extends a subscription record with its user name and an optional update time. The copying
 * constructors chain, so the three-argument form reuses the two-argument copy.
 */
using System;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class SubscriptionInfoWithUserName : SubscriptionInfo
    {
        public string UserName { get; set; }

        public SubscriptionInfoWithUserName()
        {
        }

        public DateTime? UpdatedDate { get; set; }

        public SubscriptionInfoWithUserName(SubscriptionInfo subscription, string userName) : this()
        {
            SubscriptionId = subscription.SubscriptionId;
            ResourceId = subscription.ResourceId;
            Status = subscription.Status;
            // Copies the reference, so the new object and the source share one
            // SubscriptionProperties instance, and changes made through either are seen by both.
            Properties = subscription.Properties;
            UserName = userName;
        }

        public SubscriptionInfoWithUserName(SubscriptionInfo subscription, string userName, DateTime? updatedDate) : this(subscription, userName)
        {
            UpdatedDate = updatedDate;
        }
    }
}
