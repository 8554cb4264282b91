using System.Collections.Generic;

using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    public class UnavailableSubscriptionsManager : ISubscriptionsManager
    {
        /// <summary>
        /// Disposes the underlying resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Returns whether or not Subscription is enabled.
        /// </summary>
        public bool Enabled { get { return true; } }

        /// <summary>
        /// Persists pending changes to the underlying data source.
        /// </summary>
        public void SaveChanges()
        {
            // Callers that catch this exception can tell an outage apart from other subscription
            // failures.
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Returns the subscriptions for the specified user.
        /// </summary>
        public List<SubscriptionInfo> GetSubscriptions(string userName)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Returns the subscriptions for the specified subscription IDs.
        /// </summary>
        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Returns the subscription for the specified user, if it exists.
        /// </summary>
        public SubscriptionInfo GetSubscription(string userName, string resourceId)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Adds the specified subscription.
        /// </summary>
        public SubscriptionInfo AddSubscription(string userName, string resourceId, string status, SubscriptionProperties properties)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Removes the specified subscription.
        /// </summary>
        public OperationResult RemoveSubscription(string userName, string resourceId)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Updates the specified subscription.
        /// </summary>
        public OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Updates the specified subscription.
        /// </summary>
        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }
    }
}
