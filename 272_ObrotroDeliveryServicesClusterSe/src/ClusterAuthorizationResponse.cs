using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster response
    /// </summary>
    [DataContract]
    public class ClusterAuthorizationResponse : ClusterResponse
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterAuthorizationResponse()
            : this(string.Empty, ClusterJoinStatus.Failure, string.Empty)
        { }

        /// <summary>
        /// Constructor with response
        /// </summary>
        /// <param name="statusMessage">Status message</param>
        /// <param name="clusterJoinStatus">Status</param>
        /// <param name="securityCode">Authorizer certificate security code thumbprint</param>
        public ClusterAuthorizationResponse(string statusMessage, ClusterJoinStatus clusterJoinStatus, string securityCode)
            : base()
        {
            // Same assignments as the base constructor, which has already run with empty values
            // and Failure.
            this.StatusMessage = statusMessage;
            this.Status = clusterJoinStatus;
            // Carried back to the joiner, which presents it in ClusterDetailsRequest.SecurityCode
            // on the next call.
            this.SecurityCode = securityCode;
        }


        /// <summary>
        /// Security code based on which joiner can request for cluster details
        /// </summary>
        [DataMember]
        public string SecurityCode { get; set; }
    }
}
