using Obrotro.DeliveryServices.Framework.Utilities;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster request
    /// </summary>
    [DataContract]
    public class ClusterConfirmRequest
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterConfirmRequest()
            : this(ClusterJoinStatus.Failure, string.Empty, null, ServerInfo.LocalServer)
        { }

        /// <summary>
        /// Constructor with response
        /// </summary>
        /// <param name="clusterJoinStatus">Joiner Cluster Status</param>
        /// <param name="authSecurityCode">Authorization security code</param>
        /// <param name="certificate">Joiner Certificate</param>
        /// <param name="joiner">Identifies the joiner server</param>
        public ClusterConfirmRequest(ClusterJoinStatus clusterJoinStatus, string authSecurityCode, byte[] certificate, ServerInfo joiner)
        {
            // The byte array is kept by reference; default construction leaves it null.
            this.JoinerCertificate = certificate;
            // The joiner setter fills the two private-set names that actually get serialized.
            this.Joiner = joiner;
            this.JoinerStatus = clusterJoinStatus;
            // Should be the SecurityCode returned in ClusterAuthorizationResponse, echoed back by
            // the joiner.
            this.AuthSecurityCode = authSecurityCode;
        }

        /// <summary>
        /// Validated Authorization Security Code
        /// </summary>
        [DataMember]
        public string AuthSecurityCode { get; set; }
        /// <summary>
        /// Joiner's certificate
        /// </summary>
        [DataMember]
        public byte[] JoinerCertificate { get; set; }

        /// <summary>
        /// Joiner MachineName
        /// </summary>
        [DataMember]
        public string JoinerMachineName { get; private set; }

        /// <summary>
        /// Joiner HostName
        /// </summary>
        [DataMember]
        public string JoinerHostName { get; private set; }

        /// <summary>
        /// Joiner Cluster Status
        /// </summary>
        [DataMember]
        public ClusterJoinStatus JoinerStatus { get; set; }

        /// <summary>
        /// Joiner Server
        /// </summary>
        public ServerInfo Joiner
        {
            // Rebuilt from the serialized names; it has no DataMember.
            get
            {
                // If either name is empty the getter returns null, even when the other one is set.
                if (string.IsNullOrEmpty(this.JoinerMachineName) ||
                   string.IsNullOrEmpty(this.JoinerHostName))
                {
                    return null;
                }
  
                return new ServerInfo(this.JoinerMachineName, this.JoinerHostName);
            }

            // Null clears both names to empty, so a later read returns null.
            set
            {
                if (value != null)
                {
                    this.JoinerMachineName = value.MachineName;
                    this.JoinerHostName = value.Hostname;
                }
                else
                {
                    this.JoinerMachineName = string.Empty;
                    this.JoinerHostName = string.Empty;
                }
            }
        }

    }
}
