using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell
{
    /// <summary>
    /// Module for managing cluster powershell commands.
    /// </summary>
    public class ClusterConfigurationBL : PowerShellModule, IClusterConfigurationBL
    {
        public const string ClusterConfigurationModule = "ClusterConfigModule";

        /// <summary>
        /// Default constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "No need to dispose since there is no reference")]
        public ClusterConfigurationBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            // Each call to a method below creates a new command runner from the factory, so no
            // runner state is shared between calls.
            Logger.TraceInfo("Constructed ClusterConfigurationBL");
            this.Name = ClusterConfigurationModule;
            this.ModuleFile = @"Cmdlets\ClusterConfigurationModule.psm1";
        }

        #region IClusterConfigurationBL Members

        /// <summary>
        /// Starts the join service on the local machine.
        /// </summary>
        /// <returns>The join service runnig or not runnig. True if the the service is runnig else false.</returns>
        public bool StartJoinService()
        {
            Logger.TraceInfo("[ClusterConfigurationBL::StartJoinService] Invoking command");

            var cmd = new StartClusterJoinServiceCommand();
            CommandRunnerFactory.Create().RunCommand(cmd);
            // False is returned if the script produced no result, because SetResult then leaves
            // IsServiceRunning at its default.
            return cmd.IsServiceRunning;
        }

        /// <summary>
        /// Gets the passcode for the local machine.
        /// </summary>
        /// <returns>The passcode on this machine, required for cluster join authorization.</returns>
        public ClusterPasscodeResponse GetLocalPasscode()
        {
            Logger.TraceInfo("[ClusterConfigurationBL::GetLocalPasscode] Invoking command");

            var cmd = new GetClusterJoinServicePasscodeCommand();
            CommandRunnerFactory.Create().RunCommand(cmd);
            // Null if the script produced no result, since SetResult only assigns Response when
            // there is output.
            return cmd.Response;
        }

        /// <summary>
        /// Asks the authorizer host to admit this machine, using the passcode that host issued; the
        /// response is null when the script returns nothing.
        /// </summary>
        public ClusterResponse InitiateClusterJoin(string authorizerHostname, string passcode)
        {
            Logger.TraceInfo("[ClusterConfigurationBL::InitiateClusterJoin] Invoking command");

            var cmd = new InitiateClusterJoinCommand(authorizerHostname, passcode);
            CommandRunnerFactory.Create().RunCommand(cmd);
            return cmd.Response;
        }

        /// <summary>
        /// Gets the status of cluster join service from the local machine.
        /// </summary>
        /// <returns>The cluster join status.</returns>
        public ClusterJoinResponse GetLocalJoinServiceStatus()
        {
            Logger.TraceInfo("[ClusterConfigurationBL::GetLocalJoinServiceStatus] Invoking command");

            var command = new GetClusterJoinServiceStatusCommand();
            CommandRunnerFactory.Create().RunCommand(command);

            // Null if the script produced no result.
            return command.Status;
        }

        /// <summary>
        /// Stops the Cluster Join service on local machine running.
        /// </summary>
        public void StopJoinService()
        {
            Logger.TraceInfo("[ClusterConfigurationBL::StopJoinService] Invoking command");

            CommandRunnerFactory.Create().RunCommand(new StopClusterJoinServiceCommand());
        }

        /// <summary>
        /// Gets the cluster node summary, including the synchronisation state of each member.
        /// </summary>
        public ClusterNodeSummary GetSummary()
        {
            Logger.TraceInfo("Retrieving cluster node summary.");

            ClusterNodeSummary summary;
            // A failed summary read is logged and replaced by an empty summary, so the caller gets
            // no members rather than an exception.
            try
            {
                var cmd = new GetClusterSummary();
                CommandRunnerFactory.Create().RunCommand(cmd);
                // cmd.Summary stays null when the script returns nothing.
                summary = cmd.Summary ?? new ClusterNodeSummary();
            }
            catch (Exception e)
            {
                Logger.TraceException(e, Resources.ClusterNodeDetails_ConfigRead_Error_Log);
                summary = new ClusterNodeSummary();
            }

            var cnrBl = IoC.Resolve<IConfigurationReplicationBL>();
            // Each member is queried on its own, so one unreachable host only clears that member's
            // SyncState and the rest are still filled in.
            foreach (ClusterMember member in summary.Members)
            {
                try
                {
                    member.SyncState = cnrBl.GetRemoteSynchronisationState(member.ServerInfo.Hostname);
                }
                catch (Exception e)
                {
                    Logger.LogException(e, Resources.ClusterNodeDetails_SyncInfo_Error_Log);
                    // Null marks the sync state as unknown for this member; it is not a valid
                    // state value.
                    member.SyncState = null;
                }
            }
            return summary;
        }

        /// <summary>
        /// Adds the specified member to the cluster.
        /// </summary>
        /// <param name="joining">The cluster member to add</param>
        public void AddClusterMember(ExtendedServerInfo joining)
        {
            Logger.TraceInfo("Adding a Cluster Member.");

            var cmd = new AddClusterMemberCommand(joining);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// Removes the specified member from the cluster.
        /// </summary>
        /// <param name="serverHostname">the hostname of the cluster member to remove</param>
        public void RemoveClusterMember(string serverHostname)
        {
            Logger.TraceInfo("Removing a Cluster Member.");

            var cmd = new RemoveClusterMemberCommand(serverHostname);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// Gets the certificate thumbprint of the specified cluster member.
        /// </summary>
        public string GetClusterMemberCertificateThumbprint(ServerInfo serverInfo)
        {
            Logger.TraceInfo("Getting Thumbprint.");

            var cmd = new GetClusterMemberCertificateThumbprintCommand(serverInfo);
            CommandRunnerFactory.Create().RunCommand(cmd);
            
            return cmd.CertificateThumbprint;
        }

        /// <summary>
        /// Gets the number of nodes in the cluster.
        /// </summary>
        public int GetClusterMembersCount()
        {
            Logger.TraceInfo("Getting No Of Cluster Members.");

            var cmd = new GetClusterMembersCountCommand();
            CommandRunnerFactory.Create().RunCommand(cmd);
            // Zero if the script produced no result, since MembersCount is then never assigned.
            return cmd.MembersCount;
        }

        /// <summary>
        ///  Gets The Cluster Hosts Names.
        /// </summary>
        public System.Collections.Generic.List<string> GetClusterMembersName()
        {
            Logger.TraceInfo("Getting Cluster Members names.");

            var cmd = new GetClusterMembersNameCommand();
            CommandRunnerFactory.Create().RunCommand(cmd);
            return cmd.HostNames;
        }

        /// <summary>
        ///  Gets the Cluster Hosts with versions as a dictionary.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, Version> GetClusterMemberVersions()
        {
            Logger.TraceInfo("Getting Cluster Member versions.");

            try
            {
                var cmd = new GetClusterMemberVersionsCommand();
                CommandRunnerFactory.Create().RunCommand(cmd);
                // This can be null when the script returns no output, because SetResult only
                // creates the dictionary when there are results.
                return cmd.ClusterHosts;
            }
            catch (Exception exc)
            {
                Logger.TraceError("Getting Cluster Member versions failed: {0}", exc);
                // Any failure, including a duplicate hostname from the script, gives an empty
                // dictionary instead of an exception.
                return new System.Collections.Generic.Dictionary<string, Version>();
            }
        }

        /// <summary>
        /// Gets the Cluster Hosts with versions older than the version passed as the received
        /// parameter.
        /// </summary>
        public System.Collections.Generic.List<string> GetClusterMembersWithVersionsOlderThan(Version olderThanVersion)
        {
            Logger.TraceInfo("Getting Cluster Member versions older than.");

            try
            {
                var cmd = new GetClusterMemberVersionsCommand();
                CommandRunnerFactory.Create().RunCommand(cmd);
                var members = cmd.ClusterHosts;

                return members
                    .Where(hst => hst.Value < olderThanVersion)
                    .Select(hstRes => hstRes.Key)
                    .ToList();
            }
            catch (Exception exc)
            {
                Logger.TraceError("Getting Cluster Members with versions older than failed: {0}", exc);
                // A null ClusterHosts makes the Where call throw, so no script output also ends up
                // here as an empty list.
                return new System.Collections.Generic.List<string>();
            }
        }

        /// <summary>
        /// Checks if there are cluster members with versions older than the current version installed.
        /// </summary>
        /// <returns>True if there at least one cluster member with version older tahn the installed version,
        /// else false
        /// </returns>
        public bool ClusterMembersWithVersionsOlderThanLocalServer()
        {
            Logger.TraceInfo("Getting Cluster Member versions older than.");

            try
            {
                Version localVersion = FrameworkControllerBase.FrameworkVersion;
                // The catch below never sees failures from the version read, because the inner
                // method already turns them into an empty list, which gives false.
                return GetClusterMembersWithVersionsOlderThan(localVersion).Any();
            }
            catch (Exception exc)
            {
                Logger.TraceError("Getting Cluster Members with versions older than local version failed: {0}", exc);
                return false;
            }
        }

        /// <summary>
        /// Runs a single script with the host base URL, server details and IIS site id; any output
        /// is ignored.
        /// </summary>
        public void SetNewClusterEnvironment(string hostBaseUrl, ServerInfo serverInfo, long iisSiteId)
        {
            Logger.TraceInfo("Setting up New Cluster environment.");

            CommandRunnerFactory.Create().RunCommand(
                new SetNewClusterEnvironmentCommand(hostBaseUrl, serverInfo, iisSiteId));
        }

        public void RemoveClusterEnvironment()
        {
            Logger.TraceInfo("Removing cluster environment.");

            CommandRunnerFactory.Create().RunCommand(new RemoveClusterEnvironmentCommand());
        }
        
        public void UpdateHostBaseUrl(string newHostBaseUrl)
        {
            Logger.TraceInfo("Updating cluster host base url");
            CommandRunnerFactory.Create().RunCommand(new SetClusterAddressCommand(newHostBaseUrl));
        }

        /// <summary>
        /// False if the script produced no result.
        /// </summary>
        public bool GetClusterUpgradeStatus()
        {
            Logger.TraceInfo("Getting Cluster Upgrade Status.");

            var cmd = new GetClusterUpgradeStatusCommand();
            CommandRunnerFactory.Create().RunCommand(cmd);
            return cmd.ClusterUpgradeStatus;
        }

#endregion  
    }
}
