using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract
{
    /// <summary>
    /// Service contract for replicating registration data between peer resolution
    /// services
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/PeerResolution/RegistrationReplicationService")]
    public interface IRegistrationReplication
    {
        /// <summary>
        /// Service contract for replication a resolver's registration information to other
        /// resolvers.
        /// </summary>
        /// <remarks>
        /// This is can be used for peer to peer replication and also from the master content resolver
        /// to the end-point per node resolver.
        /// </remarks>
        [OperationContract(IsOneWay = true)]
        void Store(RegistrationEntry registrationEntry);

        /// <summary>
        /// Service contract for replication of a registration deletion to other resolvers.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Delete(string meshId, Guid registrationId);

        /// <summary>
        /// Service contract for replication of a registration refresh to other resolvers.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Refresh(string meshId, Guid registrationId, DateTime expires);

        /// <summary>
        /// Replicates registration update to other resolvers.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Update(RegistrationEntry registrationEntry);

        /// <summary>
        /// Requests the key info.  This information can then be used to determine
        /// which peers have registrations.
        /// </summary>
        [OperationContract]
        IList<KeyInfo> RequestKeyInfo();

        /// <summary>
        /// Contents the request.
        /// </summary>
        /// <param name="ids">The ids.</param>
        [OperationContract]
        IList<ReplicationMessage> ContentRequest(IList<KeyValuePair<string, Guid>> ids);
    }
}
