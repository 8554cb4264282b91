/*
 * Runs Start-DSClusterJoinService with no parameters and records whether the first result reports
 * the join service as running.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    /// <summary>
    /// This class encapsulates functionality to start the cluster join service if not already running.
    /// </summary>
    public class StartClusterJoinServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Start-DSClusterJoinService"; }
        }

        /// <summary>
        /// False when the script returns nothing, which cannot be told apart from a reported
        /// stopped service.
        /// </summary>
        public bool IsServiceRunning { get; private set; }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Only results[0] is read, through its boolean IsServiceRunning member.
            IsServiceRunning = PowerShellObjectUtils.GetBoolMemberValue(results[0], "IsServiceRunning");
        }

        #endregion
    }
}
