/*
 * Implements ISubscriptionsManager for subscriptions that are switched off. Enabled always reports
 * false, and every data operation, SaveChanges included, throws NotImplementedException, so a
 * caller that skips the Enabled check fails on its first call. Dispose is empty because the object
 * holds nothing.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data
{
    /// <summary>
    /// Enabled = false, all operations throw exception
    /// </summary>
    public class DisabledSubscriptionsManager : ISubscriptionsManager
    {
        #region ISubscriptionsManager Members

        public bool Enabled
        {
            // False is what sets this apart from UnavailableSubscriptionsManager, which reports
            // true and fails with a data-source exception instead.
            get { return false; }
        }

        /// <summary>
        /// Empty, so disposing once or many times has no effect.
        /// </summary>
        public void Dispose()
        {
        }

        public void SaveChanges()
        {
            throw new NotImplementedException();
        }

        public List<SubscriptionInfo> GetSubscriptions(string userName)
        {
            throw new NotImplementedException();
        }

        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            throw new NotImplementedException();
        }

        public SubscriptionInfo GetSubscription(string userName, string resourceId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before looking at any argument, so null or invalid input gives the same exception
        /// as valid input.
        /// </summary>
        public SubscriptionInfo AddSubscription(string userName, string resourceId, string status, SubscriptionProperties properties)
        {
            throw new NotImplementedException();
        }

        public OperationResult RemoveSubscription(string userName, string resourceId)
        {
            throw new NotImplementedException();
        }

        public OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData)
        {
            throw new NotImplementedException();
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
