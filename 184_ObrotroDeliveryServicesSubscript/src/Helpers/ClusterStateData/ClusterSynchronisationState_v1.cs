using System;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers.ClusterStateData
{
    /// <summary>
    /// This class represents the timestamps that the local database was last synchronised with a remote cluster
    /// </summary>
    public class ClusterSynchronisationState_v1
    {
        /// <summary>
        /// Gets or sets the name of the cluster.
        /// </summary>
        /// <value>
        /// The name of the cluster.
        /// </value>
        public string ClusterName { get; set; }

        /// <summary>
        /// Gets or sets the last synchronised.
        /// </summary>
        /// <value>
        /// The last synchronised.
        /// </value>
        public DateTime LastSynchronised { get; set; }
    }
}
