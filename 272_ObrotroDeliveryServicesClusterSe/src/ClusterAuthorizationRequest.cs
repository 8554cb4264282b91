using Obrotro.DeliveryServices.Framework.Utilities;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster request
    /// </summary>
    [DataContract]
    public class ClusterAuthorizationRequest
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterAuthorizationRequest()
            :this(string.Empty, ServerInfo.LocalServer)
        { }

        /// <summary>
        /// Constructor with request
        /// </summary>
        /// <param name="passcode">Passcode/security code which is used to authenticate the user for the request</param>
        /// <param name="joiner">Identifies the joiner server</param>
        public ClusterAuthorizationRequest(string passcode, ServerInfo joiner)
        {
            // Stored as given; an empty passcode from the default constructor is not rejected
            // here.
            this.Passcode = passcode;
            this.Joiner = joiner;
        }

        /// <summary>
        /// Passcode/security code which is used to authenticate the user for the request which will form a unique
        /// joiner/authorizer channel.
        /// </summary>
        [DataMember]
        public string Passcode { get; set; }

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
        /// Joiner Server
        /// </summary>
        public ServerInfo Joiner
        {
            // Rebuilt on every read from the two serialized strings; only those strings cross the
            // wire, since this property has no DataMember.
            get
            {
                // Both names must be present; one missing name means the joiner counts as unset
                // and the getter yields null.
                if (string.IsNullOrEmpty(this.JoinerMachineName) ||
                   string.IsNullOrEmpty(this.JoinerHostName))
                {
                    return null;
                }
  
                return new ServerInfo(this.JoinerMachineName, this.JoinerHostName);
            }

            // Setting null stores empty strings rather than nulls, and the getter then turns those
            // back into null.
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
