using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Cluster.Model
{
    /// <summary>
    /// The server group as the console shows it: its members, each with the synchronisation state
    /// that the configuration replication service last reported for it.
    /// </summary>
    public class ClusterNodeSummary
    {
        private readonly List<ClusterMember> members = new List<ClusterMember>();

        public List<ClusterMember> Members
        {
            get { return members; }
        }
    }
}
