using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Contract
{
    /// <summary>
    /// The subscriptions management service contract: bulk operations on the subscriptions store
    /// service named by its reference (import, export, list and removal of subscriptions).
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/SubscriptionsManagement")]
    public interface ISubscriptionsManagement
    {
        [OperationContract]
        int GetSubscriptionsCount(string storeServiceRef);

        [OperationContract]
        Stream GetAllSubscriptionsKeys(string storeServiceRef);

        [OperationContract]
        IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(string storeServiceRef, IList<string> subscriptionsKeys);

        [OperationContract]
        void AddOrUpdateSubscriptions(string storeServiceRef, IList<SubscriptionInfoWithUserName> subscriptions);

        [OperationContract]
        void MarkSubscriptionsDeleted(string storeServiceRef, IList<string> subscriptionsKeys);
    }
}
