/*
 * Carries one keyed subscription entry as a WCF message body, with a peer hop count that starts at
 * one.
 */
using System.ServiceModel;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication.Service
{
    [MessageContract]
    public class ReplicationMessage
    {
        [MessageBodyMember]
        public string Key;
        [MessageBodyMember]
        public SubscriptionEntry Entry;
        [PeerHopCount]
        public int hops = 1;
    }
}
