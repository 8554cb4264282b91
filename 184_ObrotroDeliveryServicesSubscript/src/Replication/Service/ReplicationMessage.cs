namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service
{
    using System.ServiceModel;

    /// <summary>
    /// Describes the format of the message being sent between peers.
    /// This message object is broadcast to all of the nodes in the mesh
    /// </summary>
    [MessageContract]
    public class ReplicationMessage
    {
        /// <summary>
        /// The body of the message.
        /// </summary>
        [MessageBodyMember]
        public string Key;

        /// <summary>
        /// The body of the message.
        /// </summary>
        [MessageBodyMember]
        public SettingEntry Entry;

        /// <summary>
        /// Track the number of nodes where the message originated.
        /// </summary>
        [PeerHopCount]
        public int hops = 1;
    }
}
