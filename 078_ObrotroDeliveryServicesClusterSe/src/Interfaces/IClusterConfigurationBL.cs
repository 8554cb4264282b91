/*
 * Declares the cluster membership operations. These add and remove members with their certificate
 * thumbprints, read a member's thumbprint or all member names, and set up or remove the cluster
 * environment.
 */
namespace Obrotro.DeliveryServices.ClusterService.PowerShell.Interfaces
{
	using System.Collections.Generic;
	using Obrotro.DeliveryServices.Framework.Utilities;

	/// <summary>
	/// The cluster configuration commands that the cluster service runs through PowerShell.
	/// </summary>
	public interface IClusterConfigurationBL
	{
		void AddClusterMember(ServerInfo joining, string joinerCertificateThumbprint);

		void RemoveClusterMember(ServerInfo serverInfo);

		string GetClusterMemberCertificateThumbprint(ServerInfo serverInfo);

		List<string> GetClusterMembersName();

		void RemoveClusterEnvironment();

		/// <summary>
		/// Takes both the authorizing and the joining server, each with its own certificate
		/// thumbprint.
		/// </summary>
		void SetJoinClusterEnvironment(string hostBaseUrl,
			long siteId,
			ServerInfo authorizer,
			string authorizerCertificateThumbprint,
			ServerInfo joiner,
			string joinerCertificateThumbprint);
	}
}
