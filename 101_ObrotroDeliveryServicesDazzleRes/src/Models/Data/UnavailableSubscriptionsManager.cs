/*
 * Implements ISubscriptionsManager for when subscriptions are on but the data source cannot be
 * used. Enabled reports true, so an Enabled check passes, and every data operation then throws
 * SubscriptionsDataSourceUnavailableException, which a caller can catch as a data-source outage,
 * distinct from the NotImplementedException of DisabledSubscriptionsManager. Dispose is empty, as
 * nothing is held.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data
{
    /// <summary>
    /// Enabled = true, and DataSource Error
    /// </summary>
    public class UnavailableSubscriptionsManager : ISubscriptionsManager
    {
        public void Dispose()
        {
        }

        public bool Enabled
        {
            // Returning true keeps the feature reported as on while the source is down; the
            // failure shows up only on the next data call.
            get { return true; }
        }

        public void SaveChanges()
        {
            // SaveChanges fails too, so no changes can be flushed through this object.
            throw new SubscriptionsDataSourceUnavailableException();
        }

        public List<SubscriptionInfo> GetSubscriptions(string userName)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Throws regardless of the id list, even an empty one.
        /// </summary>
        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        public SubscriptionInfo GetSubscription(string userName, string resourceId)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        public SubscriptionInfo AddSubscription(string userName, string resourceId, string status, SubscriptionProperties properties)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        public OperationResult RemoveSubscription(string userName, string resourceId)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        public OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }
    }
}
