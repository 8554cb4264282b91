/*
 * Names the ConfigurationReplication module and its script file,
 * Cmdlets\ConfigurationReplicationModule.psm1. Callers register it on a runner factory before
 * calling Create.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    class ConfigurationReplicationModule : PowerShellModule
    {
        public ConfigurationReplicationModule(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            ModuleFile = @"Cmdlets\ConfigurationReplicationModule.psm1";
            Name = "ConfigurationReplication";
        }
    }
}
