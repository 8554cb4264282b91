using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster response
    /// </summary>
    [DataContract]
    public class ClusterPasscodeResponse : ClusterResponse
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterPasscodeResponse()
            : this(string.Empty, ClusterJoinStatus.Failure, string.Empty)
        { }

        /// <summary>
        /// Constructor with response
        /// </summary>
        /// <param name="statusMessage">Status message</param>
        /// <param name="clusterJoinStatus">Status</param>
        /// <param name="passcode">Generated passcode</param>
        public ClusterPasscodeResponse(string statusMessage, ClusterJoinStatus clusterJoinStatus, string passcode)
            :base()
        {
            // Overwrites the empty message and Failure left by base().
            this.StatusMessage = statusMessage;
            this.Status = clusterJoinStatus;
            // Default construction gives an empty passcode, which is still a valid value while the
            // status stays Failure.
            this.Passcode = passcode;
        }

        /// <summary>
        /// Passcode generated
        /// </summary>
        [DataMember]
        public string Passcode { get; set; }
    }
}
