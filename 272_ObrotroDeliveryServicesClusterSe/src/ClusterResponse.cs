using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster response
    /// </summary>
    [DataContract]
    public class ClusterResponse
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterResponse()
            : this(string.Empty, ClusterJoinStatus.Failure)
        { }

        /// <summary>
        /// Constructor with response
        /// </summary>
        /// <param name="statusMessage">Status message</param>
        /// <param name="clusterJoinStatus">Status</param>
        public ClusterResponse(string statusMessage, ClusterJoinStatus clusterJoinStatus)
        {
            // Assigned through the public setters; the derived responses call base() and then
            // overwrite both values in their own constructors.
            this.StatusMessage = statusMessage;
            // The parameterless constructor lands here with Failure, so a response nobody filled
            // in never reads as a success.
            this.Status = clusterJoinStatus;
        }

        /// <summary>
        /// Status
        /// </summary>
        [DataMember]
        public ClusterJoinStatus Status { get; set; }

        /// <summary>
        /// Status message
        /// </summary>
        [DataMember]
        public string StatusMessage { get; set; }
    }
}
