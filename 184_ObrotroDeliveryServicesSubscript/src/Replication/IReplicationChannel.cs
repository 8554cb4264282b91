using System.ServiceModel;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    /// <summary>
    /// The channel of the synchroniser's settings replication mesh.
    /// </summary>
    public interface IReplicationChannel : ISyncReplicationService, IClientChannel
    {
    }
}
