/*
 * Runs Remove-DSAllFeatureClasses with no parameters. SetResult is empty, so any output is
 * discarded and the command exposes nothing to read afterwards.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class RemoveAllFeatureClassesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText { get { return "Remove-DSAllFeatureClasses"; } }
        
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
