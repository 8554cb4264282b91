/*
 * Plain holder for peer resolution settings, filled by PeerResolverSection with the replication
 * settings it builds.
 */
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration.Abstractions
{
    public class PeerResolverSettingsBase : IPeerResolverSettings
    {
        public IReplicationSettings ReplicationSettings { get; set; }
    }
}
