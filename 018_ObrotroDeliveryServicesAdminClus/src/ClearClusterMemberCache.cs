/*
 * Names the Clear-DSClusterMemberDetailsCache script command, which takes no parameters; SetResult
 * ignores whatever the script returns, so the command has no readable result.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class ClearClusterMemberCache: PowerShellCommandBase, IPowerShellCommand
    {
        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Clear-DSClusterMemberDetailsCache"; }
        }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
        }

        #endregion
    }
}
