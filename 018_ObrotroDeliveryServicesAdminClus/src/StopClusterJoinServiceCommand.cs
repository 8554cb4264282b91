/*
 * Names the Stop-DSClusterJoinService script command, which takes no parameters and yields no
 * readable result.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    /// <summary>
    /// This class encapsulates functionality to stop the cluster join service.
    /// </summary>
    public class StopClusterJoinServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Stop-DSClusterJoinService"; }
        }

        /// <summary>
        /// Any output of the script is discarded.
        /// </summary>
        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
        }

        #endregion
    }
}
