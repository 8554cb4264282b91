/*
 * Message contract returned by ContentRequest: a full registration entry plus a deleted flag as
 * body members.
 */
using System.ServiceModel;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract
{
    [MessageContract]
    public class ReplicationMessage
    {
        [MessageBodyMember]
        public RegistrationEntry RegistrationEntry;

        [MessageBodyMember]
        public bool Deleted;
    }
}
