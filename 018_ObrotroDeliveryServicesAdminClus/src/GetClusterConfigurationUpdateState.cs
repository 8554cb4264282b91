/*
 * Runs Get-DSClusterConfigurationUpdateState with no parameters and reads the UpdateState member
 * of the first returned object into State. The member value comes wrapped in a PSObject, so its
 * BaseObject is unwrapped and cast to SynchronisationState.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class GetClusterConfigurationUpdateState : PowerShellCommandBase, IPowerShellCommand
    {
        #region PROPERTIES

        /// <summary>
        /// Keeps its default value when SetResult finds no result.
        /// </summary>
        public SynchronisationState State { get; set; }

        #endregion PROPERTIES

        #region METHODS
        public string CommandText
        {
            get { return "Get-DSClusterConfigurationUpdateState"; }
        }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Only results[0] is read; any further objects are ignored.
            object responseObj = PowerShellObjectUtils.GetMemberValue(results[0], "UpdateState");
            // This throws if the member value is null or is not a PSObject, and the next cast
            // throws if the wrapped object is not a SynchronisationState.
            object baseObject = ((System.Management.Automation.PSObject)responseObj).BaseObject;
            this.State = (SynchronisationState)baseObject;
        }
        #endregion METHODS
    }
}
