using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    /// <summary>
    /// Starts the process of exporting the configs and uploading to a remote cluster member.
    /// </summary>
    public class StartClusterConfigurationUpdate : PowerShellCommandBase, IPowerShellCommand
    {
        #region METHODS

        #region IPowerShellCommand Members

        /// <summary>
        /// This only starts the update; progress is checked separately through the update-state
        /// commands.
        /// </summary>
        public string CommandText
        {
            get { return "Start-DSClusterConfigurationUpdate"; }
        }

        /// <summary>
        /// This command returns no output, so nothing is read from the results.
        /// </summary>
        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
        }
        #endregion

        #endregion METHODS
    }
}
