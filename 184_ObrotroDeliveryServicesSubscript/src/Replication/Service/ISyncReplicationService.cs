/*
 * Declares a WCF contract, also named as its own callback contract, whose five operations are all
 * one-way. Update pushes one keyed setting entry. The other four each carry a syncId Guid, which
 * ties requests for entry info and entry content to their responses.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service
{
    /// <summary>
    /// Because the callback contract is this same interface, a duplex peer can both send and
    /// receive these operations.
    /// </summary>
    [ServiceContract(CallbackContract = typeof (ISyncReplicationService),
        Namespace = "http://Obrotro/Obrotro-Subscriptions-Synchroniser/ReplicationService")]
    public interface ISyncReplicationService
    {
        [OperationContract(IsOneWay = true)]
        void Update(string key, SettingEntry settingEntry);

        [OperationContract(IsOneWay = true)]
        void RequestSyncSettingEntryInfo(Guid syncId);

        [OperationContract(IsOneWay = true)]
        void SyncSettingEntryInfoResponse(Guid syncId, List<SettingEntryInfo> keyInfo);

        [OperationContract(IsOneWay = true)]
        void ContentRequest(Guid syncId, List<string> keys, bool finalRequest);

        /// <summary>
        /// The entries arrive as replication messages, and finalResponse travels alongside each
        /// batch.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse);
    }
}
