using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    /// <summary>
    /// Unit of work over subscriptions; changes are made permanent by SaveChanges, and the manager
    /// must be disposed.
    /// </summary>
    public interface ISubscriptionsManager : IDisposable
    {
        /// <summary>
        /// Tells callers whether the manager is turned on.
        /// </summary>
        bool Enabled { get; }
        /// <summary>
        /// Commits the pending adds, removes and updates.
        /// </summary>
        void SaveChanges();

        /// <summary>
        /// Gets all subscriptions for a user
        /// </summary>
        /// <param name="userName">User name</param>
        /// <returns>List of subscribed resources.</returns>
        List<SubscriptionInfo> GetSubscriptions(string userName);

        /// <summary>
        /// Gets subscriptions for subscription ids
        /// </summary>
        /// <param name="subscriptionIds">Set of subscription ids</param>
        /// <returns>List of subscribed resources.</returns>
        List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds);

        /// <summary>
        /// Get subscription
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="resourceId">Resource Id</param>
        /// <returns>
        /// Subscription object if subscription exists for the resource; otherwise null.
        /// </returns>
        SubscriptionInfo GetSubscription(string userName, string resourceId);

        /// <summary>
        /// Adds subscription
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="resourceId">Resource Id</param>
        /// <param name="status">Status of subscription</param>
        /// <param name="properties">Properties of subscription</param>
        /// <returns>Subscription added.</returns>
        SubscriptionInfo AddSubscription(string userName, string resourceId, string status, SubscriptionProperties properties);

        /// <summary>
        /// Removes a subscription
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="resourceId">Resource Id</param>
        /// <returns>
        /// Missing - if subscription cannot be found;
        /// Success - if subscription removed.
        /// </returns>
        OperationResult RemoveSubscription(string userName, string resourceId);

        /// <summary>
        /// Updates a subscription for particular resource.
        /// Example: change the status of a subscription
        /// </summary>
        /// <param name="userName">User name</param>
        /// <param name="resourceId">Resource Id</param>
        /// <param name="updateData">Updated info</param>
        /// <returns>
        /// Missing - if subscription cannot be found;
        /// Success - if subscription updated.
        /// </returns>
        OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData);

        /// <summary>
        /// Updates a subscription for particular subscription id.
        /// Example: change the status of a subscription
        /// </summary>
        /// <param name="subscriptionId">SubscriptionId</param>
        /// <param name="updateData">Updated info</param>
        /// <returns>
        /// Missing - if subscription cannot be found;
        /// Success - if subscription updated.
        /// </returns>
        OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData);
    }
}
