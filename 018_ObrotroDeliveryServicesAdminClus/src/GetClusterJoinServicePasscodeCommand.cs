/*
 * Runs Get-DSClusterJoinServicePasscode, which takes no parameters, and exposes the
 * ClusterPasscodeResponse held in the Response member of the first returned object.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class GetClusterJoinServicePasscodeCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Stays null when the script returns nothing, so callers must allow for null.
        /// </summary>
        public ClusterPasscodeResponse Response { get; private set; }
        
        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Get-DSClusterJoinServicePasscode"; }
        }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Only results[0] is read. The member holds a PSObject wrapper, so its BaseObject has
            // to be unwrapped before the cast to the contract type; a null member or an object of
            // another type makes this throw.
            object responseObj = PowerShellObjectUtils.GetMemberValue(results[0], "Response");
            object baseObject = ((System.Management.Automation.PSObject) responseObj).BaseObject;
            Response = (ClusterPasscodeResponse) baseObject;
        }

        #endregion
    }
}
