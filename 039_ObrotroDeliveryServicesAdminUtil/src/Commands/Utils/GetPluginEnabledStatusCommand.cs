/*
 * Sends a plugin name to Get-DSPluginEnabledStatus and reads the boolean pluginStatus member of
 * the first result into PluginStatus. With no result, PluginStatus stays false on a new instance.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class GetPluginEnabledStatusCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetPluginEnabledStatusCommand(string pluginName)
        {
            BuildParameters(pluginName);
        }

        public string CommandText { get { return "Get-DSPluginEnabledStatus"; } }

        public bool PluginStatus { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
                return;
            
            // Only the first result is read, and any further results are ignored.
            PluginStatus = results[0].GetBoolMemberValue("pluginStatus");
        }

        private void BuildParameters(string pluginName)
        {
            Parameters.Add("pluginName", pluginName);
        }
    }
}
