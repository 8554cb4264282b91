using Obrotro.DeliveryServices.Framework.Utilities;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster request
    /// </summary>
    [DataContract]
    public class ClusterJoinRequest
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterJoinRequest()
            :this(string.Empty, null, ServerInfo.LocalServer)
        { }

        /// <summary>
        /// Constructor with request
        /// </summary>
        /// <param name="passcode">Passcode which is used to authenticate the authorizer for the request</param>
        /// <param name="authorizer">Identifies the authorizer server</param>
        /// <param name="joiner">Identifies the joiner server</param>
        public ClusterJoinRequest(string passcode, ServerInfo authorizer, ServerInfo joiner)
        {
            // Default construction leaves the authorizer null, which the setter stores as two
            // empty names.
            this.Passcode = passcode;
            // The authorizer setter runs before the joiner setter; the two write separate fields,
            // so the order has no effect.
            this.Authorizer = authorizer;
            this.Joiner = joiner;
        }

        /// <summary>
        /// Passcode which is used to authenticate the authorizer for the request which will form a unique
        /// joiner/authorizer channel.
        /// </summary>
        [DataMember]
        public string Passcode { get; set; }

        /// <summary>
        /// Authorizer MachineName
        /// </summary>
        [DataMember]
        public string AuthorizerMachineName { get; private set; }

        /// <summary>
        /// Authorizer HostName
        /// </summary>
        [DataMember]
        public string AuthorizerHostName { get; private set; }

        /// <summary>
        /// Authorizer ServerInfo
        /// </summary>
        public ServerInfo Authorizer
        {
            // Derived from the two serialized authorizer names on every read.
            get
            {
                // Both names are required; with one empty the getter returns null.
                if (string.IsNullOrEmpty(this.AuthorizerMachineName) ||
                   string.IsNullOrEmpty(this.AuthorizerHostName))
                {
                    return null;
                }
  
                return new ServerInfo(this.AuthorizerMachineName, this.AuthorizerHostName);
            }

            // Null clears both authorizer names to empty; otherwise both are copied from the
            // value.
            set
            {
                if (value != null)
                {
                    this.AuthorizerMachineName = value.MachineName;
                    this.AuthorizerHostName = value.Hostname;
                }
                else
                {
                    this.AuthorizerMachineName = string.Empty;
                    this.AuthorizerHostName = string.Empty;    
                }
            }
        }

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
        /// Joiner ServerInfo
        /// </summary>
        public ServerInfo Joiner
        {
            // Derived from the two serialized joiner names on every read.
            get
            {
                // If either joiner name is empty the getter returns null.
                if (string.IsNullOrEmpty(this.JoinerMachineName) ||
                   string.IsNullOrEmpty(this.JoinerHostName))
                {
                    return null;
                }
  
                return new ServerInfo(this.JoinerMachineName, this.JoinerHostName);
            }

            // Null clears both joiner names to empty; otherwise both are copied from the value.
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
