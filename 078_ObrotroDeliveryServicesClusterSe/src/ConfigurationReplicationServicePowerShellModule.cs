namespace Obrotro.DeliveryServices.ClusterService.PowerShell
{
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// Wrapper class corresponding to the Configuration Replication Service Powershell Module
    /// </summary>
    public class ConfigurationReplicationServicePowerShellModule : PowerShellModule
    {
        /// <summary>
        /// The module name
        /// </summary>
        public const string ModuleName = "ConfigurationReplicationModule";

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationReplicationServicePowerShellModule"/> class.
        /// </summary>
        /// <param name="commandRunnerFactory">The command runner factory.</param>
        public ConfigurationReplicationServicePowerShellModule(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            // The trace text names a different class than this one, so search for this text when
            // tracing this module.
            Logger.TraceInfo("Constructed ConfigurationReplicationBL");

            // Name of the powershell module
            this.Name = ModuleName;
            // The path is relative, like the cluster module's file path.
            this.ModuleFile = @"Cmdlets\ConfigurationReplicationModule.psm1";
        }
    }
}
