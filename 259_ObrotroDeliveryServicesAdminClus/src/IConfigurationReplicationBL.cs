using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces
{
    /// <summary>
    /// Replication operations are addressed by member hostname, matching the hostname-based removal
    /// in the cluster configuration contract, so both layers must agree on how a member's hostname
    /// is written.
    /// </summary>
    public interface IConfigurationReplicationBL
    {
        /// <summary>
        /// Pushes configuration to cluster.
        /// </summary>
        void PushConfigurationToCluster();

        /// <summary>
        /// Gets the local cluster member synchronisation state.
        /// </summary>
        /// <returns>SynchronisationState of the member</returns>
        SynchronisationState GetLocalSynchronisationState();

        /// <summary>
        /// Gets the remote cluster member synchronisation state.
        /// </summary>
        /// <param name="clusterMemberHostname">The server hostname of cluster memeber.</param>
        /// <returns>SynchronisationState of the cluster member.</returns>
        SynchronisationState GetRemoteSynchronisationState(string clusterMemberHostname);

        /// <summary>
        /// Clears the local cluster member details cache.
        /// </summary>
        void ClearLocalClusterMemberDetailsCache();
    }
}
