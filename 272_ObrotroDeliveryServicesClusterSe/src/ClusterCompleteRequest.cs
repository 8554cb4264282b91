using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster request
    /// </summary>
    [DataContract]
    public class ClusterCompleteRequest
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterCompleteRequest()
            : this(ClusterJoinStatus.Failure)
        { }

        /// <summary>
        /// Constructor with request
        /// </summary>
        /// <param name="clusterJoinStatus">Authorizer's join status</param>
        public ClusterCompleteRequest(ClusterJoinStatus clusterJoinStatus)
        {
            // Default construction sends Failure, so a complete request built without arguments
            // reports the authorizer as failed.
            this.AuthorizerStatus = clusterJoinStatus;
        }


        /// <summary>
        /// Status of the authorizer at the end of the cluster join process
        /// </summary>
        [DataMember]
        public ClusterJoinStatus AuthorizerStatus { get; set; }
    }

}
