using System.Collections.Generic;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces
{
    /// <summary>
    /// Represents a server info object along with a certificate thumbprint.
    /// </summary>
    public class ExtendedServerInfo : ServerInfo
    {
        /// <summary>
        /// Parameterless constructor leaves CertificateThumbprint null, so instances built this way
        /// skip the thumbprint check the other constructors enforce; the private setter means
        /// nothing outside this class can fill it in afterwards.
        /// </summary>
        public ExtendedServerInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedServerInfo" /> class.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="hostname">The hostname.</param>
        /// <param name="thumbprint">The certificate thumbprint.</param>
        public ExtendedServerInfo(string machineName, string hostname, string thumbprint)
            : base(machineName, hostname)
        {
            // Rejects both null and empty thumbprints, so an empty string fails here just as null
            // does, even though the exception type names only the null case.
            if (string.IsNullOrEmpty(thumbprint))
            {
                // The base constructor has already run with machineName and hostname before this
                // check, so any validation it does happens first and its exceptions take
                // precedence over this one.
                throw new System.ArgumentNullException("thumbprint");
            }

            // Assigned only after the check passes, so an instance built through this constructor
            // always carries a non-empty thumbprint; whitespace-only values are not rejected.
            CertificateThumbprint = thumbprint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedServerInfo" /> class.
        /// </summary>
        /// <param name="serverInfo">The server info.</param>
        /// <param name="thumbprint">The certificate thumbprint.</param>
        public ExtendedServerInfo(ServerInfo serverInfo, string thumbprint)
            : this(serverInfo.MachineName, serverInfo.Hostname, thumbprint)
        {
        }

        /// <summary>
        /// Gets the certificate thumbprint.
        /// </summary>
        /// <value>
        /// The certificate thumbprint.
        /// </value>
        public string CertificateThumbprint { get; private set; }
    }

    /// <summary>
    /// Interface For cluster configuration business layer
    /// </summary>
    public interface IClusterConfigurationBL
    {
        /// <summary>
        /// open port used by intitating cluster joining  
        /// </summary> 
        /// <returns> true if service is open and port is opened , false otherwise</returns>
        bool StartJoinService();
        /// <summary>
        /// Gets current passcode in clustered environment 
        /// </summary>
        /// <returns>Cluster passcode bl response</returns>
        ClusterPasscodeResponse GetLocalPasscode(); 
        /// <summary>
        /// Joining the Local to the cluster; 
        /// </summary>
        /// <param name="authorizerHostname">Cluster member to talk to initiate joining</param>
        /// <param name="passcode">Passcode to vaildate cluster joining request</param>
        /// <returns>cluster response of join initiation</returns>
        ClusterResponse  InitiateClusterJoin(string authorizerHostname, string passcode); 

        /// <summary>
        /// Retruns the status whether the join cluster service is open or not
        /// </summary>
        /// <returns>Get status</returns>
        ClusterJoinResponse GetLocalJoinServiceStatus();
        /// <summary>
        /// Closes port used by intitating cluster joining
        /// </summary>
        void StopJoinService();

        /// <summary>
        /// Gets currnet cluster summary.
        /// </summary>
        /// <returns>Cluster Info</returns>
        ClusterNodeSummary GetSummary();

        /// <summary>
        /// After receiving join approval, adds the local server to cluster. 
        /// </summary>
        /// <param name="joining">Extended info of the server to join the cluster</param>
        void AddClusterMember(ExtendedServerInfo joining);
        /// <summary>
        /// Removes the cluster member.
        /// </summary>
        /// <param name="serverHostname">server to be removed.</param>
        void RemoveClusterMember(string serverHostname);

        /// <summary>
        /// Gets the cluster member certificate thumbprint.
        /// </summary>
        /// <param name="serverInfo">The server information.</param>
        /// <returns>Certificate thumbprint</returns>
        string GetClusterMemberCertificateThumbprint(ServerInfo serverInfo);

        /// <summary>
        /// Gets the count of all the members in the cluster OR returns 0 if the service is not responding.
        /// </summary>
        /// <returns>Count of the cluster members</returns>
        int GetClusterMembersCount();

        /// <summary>
        /// Gets the server names of all the members in the cluster OR returns an empty list if the service is not responding.
        /// </summary>
        /// <returns>Names of all the cluster members.</returns>
        List<string> GetClusterMembersName();

        /// <summary>
        /// Gets all the cluster member versions.
        /// </summary>
        /// <returns>Returns a dictionary of cluster member names with their versions.</returns>
        Dictionary<string, System.Version> GetClusterMemberVersions();

        /// <summary>
        /// Gets all the cluster member with versions older than the specified version.
        /// </summary>
        /// <param name="olderThanVersion">The version to compare with.</param>
        /// <returns>List of cluster members names.</returns>
        List<string> GetClusterMembersWithVersionsOlderThan(System.Version olderThanVersion);

        /// <summary>
        /// Checks if the local server is part of a cluster which has servers with lower version than the local server.
        /// </summary>
        /// <returns>
        /// Returns true if the local server is part of a cluster and the cluster has servers with lower versions than the local server, false otherwise.
        /// </returns>
        bool ClusterMembersWithVersionsOlderThanLocalServer();

        /// <summary>
        /// Creates new 
        /// 1. cluster configuration section in web.config
        /// 2. Mark local site as cluster member in cluster table
        /// 3. Maps the client http gateway type 
        /// </summary>
        /// <param name="hostBaseUrl">Base url of rtm site</param>
        /// <param name="serverInfo">ServerInfo object, containing serverhostname and machinename</param>
        /// <param name="iisSiteId">Site id, used when mapping default client http gateway type </param>
        void SetNewClusterEnvironment(string hostBaseUrl, ServerInfo serverInfo, long iisSiteId);

        /// <summary>
        /// 1. Removes cluster section from the web.config file
        /// 2. Removes the client http gateway mapping
        /// 3. Marks site as susptended in cluster membership table
        /// </summary>
        void RemoveClusterEnvironment();

        /// <summary>
        /// Updates the changed host base url in the web.config cluster section 
        /// </summary>
        /// <param name="newHostBaseUrl">new host base url to be updated.</param>
        void UpdateHostBaseUrl(string newHostBaseUrl);

        /// <summary>
        /// Checks if cluster upgrade is in progress or complete.
        /// </summary>
        /// <returns>Returns true if upgarde is in progress</returns>
        bool GetClusterUpgradeStatus();
    }
}
