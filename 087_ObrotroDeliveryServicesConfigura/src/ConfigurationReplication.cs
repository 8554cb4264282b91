/*
 * Defines six public string constants in a static class; each starts with
 * DSConfigurationReplication, and all but the first add a suffix such as State, Version or
 * ClusterUpdate.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer
{
    public static class ConfigurationReplication
    {
        /// <summary>
        /// As const fields, these values are copied into any assembly compiled against them, so
        /// changing one means rebuilding those callers.
        /// </summary>
        public const string ConfigurationReplicationNoun = "DSConfigurationReplication";
        public const string ConfigurationReplicationStateNoun = "DSConfigurationReplicationState";
        public const string ConfigurationReplicationVersionNoun = "DSConfigurationReplicationVersion";
        public const string ConfigurationReplicationClusterUpdateNoun = "DSConfigurationReplicationClusterUpdate";
        public const string ConfigurationReplicationLocalUpdateNoun = "DSConfigurationReplicationLocalUpdate";
        public const string ConfigurationReplicationClusterMemberCacheNoun = "DSConfigurationReplicationClusterMemberCache";
    }
}
