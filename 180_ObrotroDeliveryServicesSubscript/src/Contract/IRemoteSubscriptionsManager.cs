/*
 * Declares the WCF operations of a subscriptions store. Per-user reads and edits are addressed by
 * user name and resource id, or by subscription id. Bulk operations are addressed by subscription
 * keys. Count, all keys, subscriptions by keys, add or update, and mark deleted match the
 * operations of ISubscriptionsManagement, minus its storeServiceRef parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Contract
{
    /// <summary>
    /// The subscriptions store service contract: the operations of the subscriptions manager
    /// offered remotely, plus the key and bulk operations used for management and synchronisation.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/SubscriptionsStore")]
    public interface IRemoteSubscriptionsManager
    {
        [OperationContract]
        void SaveChanges();

        [OperationContract]
        IList<SubscriptionInfo> GetSubscriptions(string userName);

        [OperationContract]
        IList<SubscriptionInfo> GetSubscriptionsById(IEnumerable<string> subscriptionIds);

        [OperationContract]
        SubscriptionInfo GetSubscription(string userName, string resourceId);

        [OperationContract]
        SubscriptionInfo AddSubscription(string userName, string resourceId, string status, SubscriptionProperties properties);

        [OperationContract]
        void AddOrUpdateSubscriptions(IList<SubscriptionInfoWithUserName> subscriptions);

        [OperationContract]
        void MarkSubscriptionsDeleted(IList<string> subscriptionsKeys);

        [OperationContract]
        OperationResult RemoveSubscription(string userName, string resourceId);

        [OperationContract]
        OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData);

        /// <summary>
        /// Addresses the subscription by its id alone, where UpdateSubscription takes a user name
        /// and a resource id.
        /// </summary>
        [OperationContract]
        OperationResult UpdateSubscriptionById(string subscriptionId, SubscriptionUpdateData updateData);

        [OperationContract]
        int GetSubscriptionsCount();

        /// <summary>
        /// The keys come back as a Stream rather than a list, so the caller has to read it and
        /// close it.
        /// </summary>
        [OperationContract]
        Stream GetAllSubscriptionsKeys();

        /// <summary>
        /// Same result shape as GetAllSubscriptionsKeys, with a DateTime argument that narrows
        /// which keys are streamed.
        /// </summary>
        [OperationContract]
        Stream GetAllSubscriptionsKeysUpdatedSince(DateTime lastUpdated);

        [OperationContract]
        IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IList<string> subscriptionKeys);
    }
}
