using Obrotro.DeliveryServices.Framework.Utilities;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster request
    /// </summary>
    [DataContract]
    public class ClusterDetailsRequest
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterDetailsRequest()
            :this(string.Empty, ServerInfo.LocalServer)
        { }

        /// <summary>
        /// Constructor with request
        /// </summary>
        /// <param name="securityCode">Security code which is used to authenticate the user for the request</param>
        /// <param name="joiner">Identifies the joiner server</param>
        public ClusterDetailsRequest(string securityCode, ServerInfo joiner)
        {
            // Starts at Failure; the constructor has no parameter for it, so callers must set it
            // afterwards.
            this.ClusterJoinStatus = ClusterJoinStatus.Failure;
            this.SecurityCode = securityCode;
            // With the default constructor the joiner is the local server, so no explicit joiner
            // is needed there.
            this.Joiner = joiner;
        }

        /// <summary>
        /// Security code which is used to authenticate the user for the request which will form a unique
        /// joiner/authorizer channel.
        /// </summary>
        [DataMember]
        public string SecurityCode { get; set; }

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
        public ClusterJoinStatus ClusterJoinStatus { get; set; }

        /// <summary>
        /// Joiner Server
        /// </summary>
        public ServerInfo Joiner
        {
            // Computed from the two serialized names and never serialized itself.
            get
            {
                // Needs both names present; if either is empty the getter returns null.
                if (string.IsNullOrEmpty(this.JoinerMachineName) ||
                   string.IsNullOrEmpty(this.JoinerHostName))
                {
                    return null;
                }
  
                return new ServerInfo(this.JoinerMachineName, this.JoinerHostName);
            }

            // Null clears both names to empty strings; otherwise both come from the given
            // ServerInfo.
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
