/*
 * Wraps the Remove-DSClusterEnvironment cmdlet with no parameters. SetResult ignores whatever the
 * cmdlet returns, so callers get nothing back from its output.
 */
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class RemoveClusterEnvironmentCommand : PowerShellCommandBase, IPowerShellCommand 
    {
        public string CommandText { 
            get { return "Remove-DSClusterEnvironment"; }
        }

        public void SetResult(System.Collections.ObjectModel.Collection<PSObject> results) 
        {
        }
    }
}
