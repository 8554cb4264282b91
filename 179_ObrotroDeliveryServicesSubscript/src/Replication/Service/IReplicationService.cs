using System;
using System.Collections.Generic;
using System.ServiceModel;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication.Service;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication.Service
{
    // Define a service contract.
    [ServiceContract(Namespace = "http://Obrotro/SubscriptionsStore/ReplicationService", CallbackContract = typeof(IReplicationService))]
    public interface IReplicationService
    {
        /// <summary>
        /// The contract is its own callback contract, so each peer both sends and receives these
        /// one-way calls. Nothing returns a value: a reply comes back as a separate call that
        /// carries the same sync id as the request.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Update(string key, SubscriptionEntry subscriptionInfo);

        /// <summary>
        /// SyncOpen request
        /// </summary>
        /// <param name="syncId">opaque sync guid</param>
        [OperationContract(IsOneWay = true)]
        void RequestSubscriptionEntryInfo(Guid syncId);

        /// <summary>
        /// SyncOpen response
        /// </summary>
        /// <param name="syncId">opaque sync guid</param>
        /// <param name="keyInfo"></param>
        [OperationContract(IsOneWay = true)]
        void SubscriptionEntryInfoResponse(Guid syncId, List<SubscriptionEntryInfo> keyInfo);

        /// <summary>
        /// SyncRequest
        /// </summary>
        /// <param name="syncId">opaque sync guid</param>
        /// <param name="keys">list of keys to sync</param>
        /// <param name="finalRequest">wether this is the last request</param>
        [OperationContract(IsOneWay = true)]
        void ContentRequest(Guid syncId, List<string> keys, bool finalRequest);

        /// <summary>
        /// SyncResponse
        /// </summary>
        /// <param name="syncId">opaque sync guid</param>
        /// <param name="entries"></param>
        /// <param name="finalResponse">wether this is the last response</param>
        [OperationContract(IsOneWay = true)]
        void ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse);
    }
}
