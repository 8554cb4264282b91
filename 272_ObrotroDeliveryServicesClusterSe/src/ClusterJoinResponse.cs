using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster response
    /// </summary>
    [DataContract]
    public class ClusterJoinResponse : ClusterResponse
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterJoinResponse()
            : this(string.Empty, ClusterJoinStatus.Failure, null)
        { }

        /// <summary>
        /// Constructor with response
        /// </summary>
        /// <param name="statusMessage">Status message</param>
        /// <param name="clusterJoinStatus">Status</param>
        /// <param name="remoteServer">Remote Server</param>
        public ClusterJoinResponse(string statusMessage, ClusterJoinStatus clusterJoinStatus, string remoteServer)
            : base()
        {
            // Overwrites what base() set: an empty message and Failure.
            this.StatusMessage = statusMessage;
            this.Status = clusterJoinStatus;
            // Default construction leaves this null, not empty, unlike the other string defaults.
            this.RemoteServer = remoteServer;
        }

        /// <summary>
        /// Remote Server
        /// </summary>
        [DataMember]
        public string RemoteServer { get; set; }
    }
}
