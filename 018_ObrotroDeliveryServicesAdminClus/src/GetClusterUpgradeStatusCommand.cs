/*
 * Runs Get-DSClusterUpgradeStatus without parameters and stores the boolean ClusterUpgradeStatus
 * member of the first result.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class GetClusterUpgradeStatusCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Stays false when the script returns no result, so false stands both for a negative
        /// answer and for no answer.
        /// </summary>
        public bool ClusterUpgradeStatus { set; get; }

        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Get-DSClusterUpgradeStatus"; }
        }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results)) 
                return;

            // Only results[0] is read.
            ClusterUpgradeStatus = PowerShellObjectUtils.GetBoolMemberValue(results[0], "ClusterUpgradeStatus");
        }

        #endregion

        #region CONSTRUCTORS

        public GetClusterUpgradeStatusCommand()
        {
        }

        #endregion CONSTRUCTORS
    }
}
