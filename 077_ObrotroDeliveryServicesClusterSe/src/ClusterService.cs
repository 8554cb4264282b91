namespace Obrotro.DeliveryServices.ClusterService.Installer
{
    /// <summary>
    /// This is the cluster service
    /// </summary>
    public static class ClusterService
    {
        /// <summary>
        /// The noun for the cluster service.
        /// </summary>
        public const string ClusterServiceNoun = "DSClusterService";

        /// <summary>
        /// The noun for the cluster state.
        /// </summary>
        public const string ClusterServiceStateNoun = "DSClusterServiceState";

        /// <summary>
        /// The noun for local passcode
        /// </summary>
        public const string ClusterServicePasscodeNoun = "DSClusterServiceLocalPasscode";

        /// <summary>
        /// The noun for join cluster
        /// </summary>
        public const string ClusterServiceJoinNoun = "DSClusterJoin";
    }
}
