using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster response
    /// </summary>
    [DataContract]
    public class ClusterConfirmResponse : ClusterResponse
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterConfirmResponse()
            : this(string.Empty, ClusterJoinStatus.Failure)
        { }

        /// <summary>
        /// Constructor with response
        /// </summary>
        /// <param name="statusMessage">Status message</param>
        /// <param name="clusterJoinStatus">Status</param>
        public ClusterConfirmResponse(string statusMessage, ClusterJoinStatus clusterJoinStatus):base()
        {
            // Overwrites the empty message and Failure left by base().
            this.StatusMessage = statusMessage;
            this.Status = clusterJoinStatus;
        }
    }
}
