/*
 * Runs cluster configuration replication operations as PowerShell module commands. Each public
 * method logs a trace line, builds one command object, asks the factory given to the constructor
 * for a runner and runs the command through it. The two state queries return the State the command
 * holds once RunCommand has returned. The constructor sets the module name and the script file on
 * the base module.
 */
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell
{
    public class ConfigurationReplicationBL : PowerShellModule, IConfigurationReplicationBL
    {
        public const string ConfigurationReplicationModule = "ConfigurationReplicationModule";

        public ConfigurationReplicationBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed ConfigurationReplicationBL");
            this.Name = ConfigurationReplicationModule;
            this.ModuleFile = @"Cmdlets\ConfigurationReplicationModule.psm1";
        }

        public void PushConfigurationToCluster()
        {
            Logger.TraceInfo("Start cluster config update");
            var command = new StartClusterConfigurationUpdate();
            // Each operation gets a new runner from Create, and no runner is kept between calls.
            this.CommandRunnerFactory.Create().RunCommand(command);
        }

        public SynchronisationState GetLocalSynchronisationState()
        {
            Logger.TraceInfo("Get local config update state");
            var command = new GetClusterConfigurationUpdateState();
            this.CommandRunnerFactory.Create().RunCommand(command);
            // State is read only after RunCommand returns, so it reflects whatever the run left on
            // the command.
            return command.State;
        }

        /// <summary>
        /// The hostname goes straight to the command's constructor, and this method does not check
        /// it for null or empty.
        /// </summary>
        public SynchronisationState GetRemoteSynchronisationState(string clusterMemberHostname)
        {            
            Logger.TraceInfo("Get cluster member config update state");
            var command = new GetClusterMemberConfigurationUpdateState(clusterMemberHostname);
            this.CommandRunnerFactory.Create().RunCommand(command);
            return command.State;
        }

        public void ClearLocalClusterMemberDetailsCache()
        {
            Logger.TraceInfo("Clear local cluster member details cache");
            var command = new ClearClusterMemberCache();
            this.CommandRunnerFactory.Create().RunCommand(command);
        }
    }
}
