using System.ServiceModel;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    /// <summary>
    /// The channel of the synchroniser's notification mesh between the servers of the local cluster.
    /// </summary>
    public interface INotifyReplicationChannel : ISyncNotifyReplicationService, IClientChannel
    {
    }
}
