using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Admin.Cluster.Model
{
    /// <summary>
    /// One server of the server group: its names, the thumbprint of its certificate and its
    /// synchronisation state (null when unknown).
    /// </summary>
    public class ClusterMember
    {
        public ServerInfo ServerInfo { get; set; }

        public string CertificateThumbprint { get; set; }

        public SynchronisationState SyncState { get; set; }
    }
}
