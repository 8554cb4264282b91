/*
 * Plain settable holder for replication settings, filled by ReplicationElement each time its
 * ReplicationSettings is read, with the client endpoints gathered into a new list.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration.Abstractions
{
    public class ReplicationSettingsBase : IReplicationSettings
    {
        public bool Replicate { get; set; }

        public IEndpoint Listener { get; set; }

        public ICollection<IClientEndpoint> ClientEndpoints { get; set; }
    }
}
