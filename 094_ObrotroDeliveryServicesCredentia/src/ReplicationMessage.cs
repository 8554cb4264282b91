/*
 * Message contract carrying one credential entry and its Deleted flag as body members.
 */
using System.ServiceModel;

namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    [MessageContract]
    public class ReplicationMessage
    {
        [MessageBodyMember]
        public Credentials CredentialEntry;

        [MessageBodyMember]
        public bool Deleted;

        /// <summary>
        /// On the WCF peer channel, a hop count of 1 delivers the message only to directly
        /// connected neighbours.
        /// </summary>
        [PeerHopCount]
        public int hops = 1;
    }
}
