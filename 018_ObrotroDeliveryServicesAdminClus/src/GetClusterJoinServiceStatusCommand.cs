/*
 * Runs Get-DSClusterJoinServiceStatus, which takes no parameters, and exposes the
 * ClusterJoinResponse held in the Status member of the first returned object.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class GetClusterJoinServiceStatusCommand : PowerShellCommandBase, IPowerShellCommand
    {

        /// <summary>
        /// Stays null when the script returns nothing, so callers must allow for null.
        /// </summary>
        public ClusterJoinResponse Status { get; private set; }
        
        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Get-DSClusterJoinServiceStatus"; }
        }

        public void SetResult(System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Only results[0] is read. The member holds a PSObject wrapper whose BaseObject is
            // cast to ClusterJoinResponse; a null member or an object of another type makes this
            // throw.
            object responseObj = PowerShellObjectUtils.GetMemberValue(results[0], "Status");
            object baseObject = ((System.Management.Automation.PSObject) responseObj).BaseObject;
            Status = (ClusterJoinResponse) baseObject;
        }

        #endregion
    }
}
