using Obrotro.DeliveryServices.Framework.Utilities;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// Cluster response
    /// </summary>
    [DataContract]
    public class ClusterDetailsResponse : ClusterResponse
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClusterDetailsResponse()
            : this(string.Empty, ClusterJoinStatus.Failure, string.Empty, 0, null, ServerInfo.LocalServer)
        { }

        /// <summary>
        /// Constructor with response
        /// </summary>
        /// <param name="clusterAddress">Cluster address</param>
        /// <param name="selectedIISWebSiteid">Selected IIS Web Site id</param>
        /// <param name="authorizerCertificate">Authorizer certificate</param>
        /// <param name="authorizer">Authorizer to the join process</param>
        public ClusterDetailsResponse(string statusMessage, ClusterJoinStatus clusterJoinStatus, string clusterAddress, long selectedIISWebSiteid, byte[] authorizerCertificate, ServerInfo authorizer)
            : base()
        {
            // Default construction passes 0 as the site id, a null certificate and the local
            // server as authorizer.
            this.StatusMessage = statusMessage;
            this.Status = clusterJoinStatus;
            this.ClusterAddress = clusterAddress;
            // Stored as a long, so a site id larger than int fits without truncation.
            this.SelectedIISWebSiteId = selectedIISWebSiteid;
            // The array reference is stored as it is, not copied, so later changes made by the
            // caller show through.
            this.AuthorizerCertificate = authorizerCertificate;
            this.Authorizer = authorizer;
        }

        /// <summary>
        /// Cluster address
        /// </summary>
        [DataMember]
        public string ClusterAddress { get; set; }

        /// <summary>
        /// Selected IIS Web Site id
        /// </summary>
        [DataMember]
        public long SelectedIISWebSiteId { get; set; }

        /// <summary>
        /// Authorizer certificate
        /// </summary>
        [DataMember]
        public byte[] AuthorizerCertificate { get; set; }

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
        /// Authorizer Server
        /// </summary>
        public ServerInfo Authorizer
        {
            // Only AuthorizerMachineName and AuthorizerHostName are serialized; this property is
            // rebuilt from them on each read.
            get
            {
                // If either name is empty the authorizer counts as unset; a half-filled pair never
                // produces a ServerInfo.
                if (string.IsNullOrEmpty(this.AuthorizerMachineName) ||
                   string.IsNullOrEmpty(this.AuthorizerHostName))
                {
                    return null;
                }
  
                return new ServerInfo(this.AuthorizerMachineName, this.AuthorizerHostName);
            }

            // A null value clears both names to empty, and that reads back as null.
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

    }
}
