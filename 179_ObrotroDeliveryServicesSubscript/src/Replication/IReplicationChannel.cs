using System.ServiceModel;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication.Service;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication
{
    /// <summary>
    /// The channel of the subscriptions store's replication mesh: the replication contract over a client channel.
    /// </summary>
    public interface IReplicationChannel : IReplicationService, IClientChannel
    {
    }
}
