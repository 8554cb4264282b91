namespace Obrotro.DeliveryServices.ClusterService.PowerShell
{
	using System.Collections.Generic;
	using Obrotro.DeliveryServices.ClusterService.PowerShell.Commands;
	using Obrotro.DeliveryServices.ClusterService.PowerShell.Interfaces;
	using Obrotro.DeliveryServices.Framework.Utilities;
	using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

	/// <summary>
	/// This class provides the necessary methods to execute cluster member operations on the system.
	/// </summary>
	public class ClusterConfigurationBL : PowerShellModule, IClusterConfigurationBL
	{
        /// <summary>
        /// Specifies the name of the module.
        /// </summary>
        public const string ClusterConfigurationModule = "ClusterConfigModule";

		/// <summary>
		/// Constructs ClusterConfigurationBL.
		/// </summary>
		/// <param name="commandRunnerFactory">A factory class for the purpose of creating objects of type <see cref="ICommandRunner"/>.</param>
		public ClusterConfigurationBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
		{
            // The module file path is relative, so it resolves against whatever base the module
            // loader applies.
            Logger.TraceInfo("Constructed ClusterConfigurationBL");

			// Name of the powershell module
            this.Name = ClusterConfigurationModule;

			this.ModuleFile = @"Cmdlets\ClusterConfigurationModule.psm1";
		}

		/// <summary>
		/// Adds a cluster member.
		/// </summary>
		/// <param name="joining">Joining server info object.</param>
		/// <param name="joinerCertificateThumbprint">Joiner Certificate Thumbprint</param>
		public void AddClusterMember(ServerInfo joining, string joinerCertificateThumbprint)
		{
            Logger.TraceInfo("Adding a Cluster Member.");

            // The command copies the joiner's hostname and machine name at construction, so later
            // changes to the joiner do not reach this call.
            AddClusterMemberCommand addClusterMemberCommand =
                new AddClusterMemberCommand(joining, joinerCertificateThumbprint);

			// A new runner is created for every call; no runner state is shared between
			// operations.
			this.CommandRunnerFactory.Create().RunCommand(addClusterMemberCommand);
		}

		/// <summary>
		/// Removes a cluster member.
		/// </summary>
		/// <param name="serverInfo">Server Info object.</param>
		public void RemoveClusterMember(ServerInfo serverInfo)
		{
            Logger.TraceInfo("Removing a Cluster Member.");

            RemoveClusterMemberCommand removeClusterMemberCommand =
                new RemoveClusterMemberCommand(serverInfo);

			this.CommandRunnerFactory.Create().RunCommand(removeClusterMemberCommand);
		}

		/// <summary>
		/// Gets certificate thumbprint of a cluster member.
		/// </summary>
		/// <param name="serverInfo">Server Info object.</param>
		/// <returns>Certificate thumbprint.</returns>
		public string GetClusterMemberCertificateThumbprint(ServerInfo serverInfo)
		{
            Logger.TraceInfo("Getting Thumbprint.");

			// The command validates its argument and throws ArgumentNullException before any
			// script runs when the server info is null.
			var certificateThumbprintCommand = new GetClusterMemberCertificateThumbprintCommand(serverInfo);
			this.CommandRunnerFactory.Create().RunCommand(certificateThumbprintCommand);
			// The thumbprint stays null when the script returns no result, so callers must handle
			// a null return.
			return certificateThumbprintCommand.CertificateThumbprint;
		}

		/// <summary>
		/// Gets the number of cluster members on the primary server.
		/// </summary>
		/// <returns>Number of Cluster Members.</returns>
		public int GetClusterMembersCount()
		{
            Logger.TraceInfo("Getting No Of Cluster Members.");

			var clusterMemberCommand = new GetClusterMembersCountCommand();
			this.CommandRunnerFactory.Create().RunCommand(clusterMemberCommand);
			// The count stays zero when the script returns no result, so zero does not distinguish
			// an empty cluster from no output.
			return clusterMemberCommand.MembersCount;
		}

		/// <summary>
		/// Gets the list of cluster members on the primary server.
		/// </summary>
		/// <returns>Cluster Member Names.</returns>
		public List<string> GetClusterMembersName()
		{
            Logger.TraceInfo("Getting Cluster Members names.");

			var clusterMemberCommand = new GetClusterMembersNameCommand();
			this.CommandRunnerFactory.Create().RunCommand(clusterMemberCommand);
			// The list stays null when the script returns no result, so callers must handle a null
			// return as well as an empty list.
			return clusterMemberCommand.HostNames;
		}

		/// <summary>
		/// Configures a new cluster-environment.
		/// </summary>
		/// <param name="hostBaseUrl">The base Url.</param>
		/// <param name="serverInfo">Primary Server Info.</param>
		/// <param name="iisSiteId">Cluster website id.</param>
		public void SetNewClusterEnvironment(string hostBaseUrl, ServerInfo serverInfo, long iisSiteId)
		{
            Logger.TraceInfo("Setting up New Cluster environment.");

			// The command reads the server info without a null check, so a null server info fails
			// inside the command constructor with a NullReferenceException.
			var commmand = new SetNewClusterEnvironmentCommand(hostBaseUrl, serverInfo, iisSiteId);
			this.CommandRunnerFactory.Create().RunCommand(commmand);
		}

		/// <summary>
		/// Removes cluster environment.
		/// </summary>
		public void RemoveClusterEnvironment()
		{
            Logger.TraceInfo("Removing cluster environment.");

			var commmand = new RemoveClusterEnvironmentCommand();
			this.CommandRunnerFactory.Create().RunCommand(commmand);
		}

		/// <summary>
		/// Integrates a server into an existing cluster.
		/// </summary>
		/// <param name="hostBaseUrl">Cluster host base url.</param>
		/// <param name="siteId">Cluster Website id.</param>
		/// <param name="authorizer">Authorizer detail.</param>
		/// <param name="authorizerCertificateThumbprint">Authorizer Certificate Thumbprint</param>
		/// <param name="joiner">Joiner detail.</param>
		/// <param name="joinerCertificateThumbprint">Joiner Certificate Thumbprint</param>
		public void SetJoinClusterEnvironment(string hostBaseUrl,
			long siteId,
			ServerInfo authorizer,
			string authorizerCertificateThumbprint,
			ServerInfo joiner,
			string joinerCertificateThumbprint)
		{
            Logger.TraceInfo("Joining an existing cluster.");

			// The command rejects a null or empty base URL and a null authorizer or joiner before
			// any script runs.
			SetJoinClusterEnvironmentCommand command = new SetJoinClusterEnvironmentCommand(hostBaseUrl,
				siteId,
				authorizer,
				authorizerCertificateThumbprint,
				joiner,
				joinerCertificateThumbprint);

			this.CommandRunnerFactory.Create().RunCommand(command);
        }
    }
}
