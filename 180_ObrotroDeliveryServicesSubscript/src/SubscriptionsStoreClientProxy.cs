/*
 * Exposes the remote subscriptions store as a local IRemoteSubscriptionsManager by forwarding each
 * call unchanged to the WCF channel that ClientBase creates. Every method is a one-line
 * pass-through: arguments go out over the channel, and the service's result (a list, a single
 * record, an OperationResult, a count or a Stream) comes back as is. No state is kept beyond what
 * ClientBase holds, so opening, faulting and closing the connection follow ClientBase rules.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.SubscriptionsStore.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Client
{
    /// <summary>
    /// Proxy for accessing the Subscription Store via WCF.
    /// </summary>
    public class SubscriptionsStoreClientProxy : ClientBase<IRemoteSubscriptionsManager>, IRemoteSubscriptionsManager 
    {
        /// <summary>
        /// With no arguments, ClientBase takes the binding and address from the application's
        /// endpoint configuration for this contract.
        /// </summary>
        public SubscriptionsStoreClientProxy()
        {
        }

        /// <summary>
        /// Binding and address are supplied in code, so no endpoint configuration entry is needed.
        /// </summary>
        public SubscriptionsStoreClientProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        public void SaveChanges()
        {
            // Nothing here catches exceptions, so communication errors and service faults reach
            // the caller directly.
            Channel.SaveChanges();
        }

        public IList<SubscriptionInfo> GetSubscriptions(string userName)
        {
            return Channel.GetSubscriptions(userName);
        }

        public IList<SubscriptionInfo> GetSubscriptionsById(IEnumerable<string> subscriptionIds)
        {
            return Channel.GetSubscriptionsById(subscriptionIds);
        }

        public SubscriptionInfo GetSubscription(string userName, string resourceId)
        {
            return Channel.GetSubscription(userName, resourceId);
        }

        public OperationResult RemoveSubscription(string userName, string resourceId)
        {
            return Channel.RemoveSubscription(userName, resourceId);
        }

        public OperationResult UpdateSubscriptionById(string subscriptionId, SubscriptionUpdateData updateData)
        {
            return Channel.UpdateSubscriptionById(subscriptionId, updateData);
        }

        public OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData)
        {
            return Channel.UpdateSubscription(userName, resourceId, updateData);
        }

        public SubscriptionInfo AddSubscription(string userName, string resourceId, 
            string status, SubscriptionProperties properties)
        {
            return Channel.AddSubscription(userName, resourceId, status, properties);
        }

        public void AddOrUpdateSubscriptions(IList<SubscriptionInfoWithUserName> subscriptions)
        {
            Channel.AddOrUpdateSubscriptions(subscriptions);
        }

        public void MarkSubscriptionsDeleted(IList<string> subscriptionsKeys)
        {
            Channel.MarkSubscriptionsDeleted(subscriptionsKeys);
        }

        public int GetSubscriptionsCount()
        {
            return Channel.GetSubscriptionsCount();
        }

        /// <summary>
        /// The returned Stream comes straight from the channel; the caller reads it and decides
        /// when to dispose it.
        /// </summary>
        public Stream GetAllSubscriptionsKeys()
        {
            return Channel.GetAllSubscriptionsKeys();
        }

        public Stream GetAllSubscriptionsKeysUpdatedSince(DateTime lastUpdated)
        {
            // The timestamp is passed to the service unchanged, with no conversion here.
            return Channel.GetAllSubscriptionsKeysUpdatedSince(lastUpdated);
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IList<string> subscriptionKeys)
        {
            return Channel.GetSubscriptionsByKeys(subscriptionKeys);
        }
    }
}
