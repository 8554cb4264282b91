using System.Collections.Generic;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces
{
    /// <summary>
    /// How registrations replicate between peer resolution services: the endpoint this service
    /// listens on for its peers, and the endpoints of the peers it sends to.
    /// </summary>
    public interface IReplicationSettings
    {
        bool Replicate { get; }

        IEndpoint Listener { get; }

        ICollection<IClientEndpoint> ClientEndpoints { get; }
    }
}
