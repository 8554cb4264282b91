/*
 * Runs Remove-DSAllFeatureInstances with no parameters. SetResult is empty, so any output is
 * discarded and the command exposes nothing to read afterwards.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class RemoveAllFeatureInstancesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText { get { return "Remove-DSAllFeatureInstances"; } }
        
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
