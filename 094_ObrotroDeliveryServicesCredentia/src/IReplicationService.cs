/*
 * Declares the replication contract between credential wallet peers, naming itself as its own
 * callback contract so both ends of a duplex channel expose the same operations. Every operation
 * is one-way, so callers get no reply, and synchronization requests and responses are matched only
 * by the syncId they carry.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    [ServiceContract(Namespace = "http://Obrotro/CredentialWallet/ReplicationService", CallbackContract = typeof(IReplicationService))]
    public interface IReplicationService
    {
        #region Replication Operations
        [OperationContract(IsOneWay = true)]
        void Store(Credentials credentials);

        [OperationContract(IsOneWay = true)]
        void Delete(byte[] index);

        [OperationContract(IsOneWay = true)]
        void RequestKeyInfo(Guid syncId);

        [OperationContract(IsOneWay = true)]
        void KeyInfoResponse(Guid syncId, List<KeyInfo> keyInfo);

        [OperationContract(IsOneWay = true)]
        void ContentRequest(Guid syncId, List<byte[]> indices, bool finalRequest);

        [OperationContract(IsOneWay = true)]
        void ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse);
        #endregion Replication Operations
    }
}
