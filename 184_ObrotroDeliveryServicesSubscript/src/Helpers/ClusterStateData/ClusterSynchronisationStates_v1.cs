using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers.ClusterStateData
{
    /// <summary>
    /// This class represents the timestamps that the local database was last synchronised with a remote cluster
    /// </summary>
    public class ClusterSynchronisationStates_v1 : List<ClusterSynchronisationState_v1>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterSynchronisationStates_v1" /> class.
        /// </summary>
        public ClusterSynchronisationStates_v1()
        {
        }

        /// <summary>
        /// Gets the cluster synchronisation with the specified name.
        /// </summary>
        /// <param name="name">The name to search for.</param>
        /// <returns>A <see cref="ClusterSynchronisationState_v1"/> that matches the specified name.</returns>
        public ClusterSynchronisationState_v1 GetCluster(string name)
        {
            // Names are matched ignoring case, so the first of two entries differing only in case
            // wins. A null ClusterName on a stored entry would throw here.
            return this.FirstOrDefault(clus => clus.ClusterName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
