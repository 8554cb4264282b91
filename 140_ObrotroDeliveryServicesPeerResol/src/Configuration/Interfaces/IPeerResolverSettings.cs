/*
 * Read-only view of the peer resolution settings, holding only the replication settings.
 */
namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces
{
    public interface IPeerResolverSettings
    {
        IReplicationSettings ReplicationSettings { get; }
    }
}
