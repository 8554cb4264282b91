/*
 * Pairs the outcome of a subscription update with the subscription that update produced. The
 * single-argument constructor leaves UpdatedSubscription null, and the adaptor reads that value
 * only when the outcome is Updated.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    public class NFuseUpdateResult
    {
        public SubscriptionUpdateResult SubscriptionUpdateResult { get; private set; }
        public SubscriptionInfo UpdatedSubscription { get; private set; }

        public NFuseUpdateResult(SubscriptionUpdateResult subscriptionUpdateResult)
        {
            this.SubscriptionUpdateResult = subscriptionUpdateResult;
        }

        public NFuseUpdateResult(SubscriptionUpdateResult subscriptionUpdateResult, SubscriptionInfo updatedSubscription)
            : this(subscriptionUpdateResult)
        {
            this.UpdatedSubscription = updatedSubscription;
        }
    }
}
