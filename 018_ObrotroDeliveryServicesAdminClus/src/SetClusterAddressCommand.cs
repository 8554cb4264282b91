/*
 * Runs Set-DSClusterAddress with the new host base URL as its only parameter; the script's output
 * is not read.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class SetClusterAddressCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetClusterAddressCommand(string newHostBaseUrl)
        {
            Parameters.Add("newHostBaseUrl", newHostBaseUrl);
        }

        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Set-DSClusterAddress"; }
        }

        /// <summary>
        /// Any output is discarded, so the command has no readable result.
        /// </summary>
        public void SetResult(Collection<System.Management.Automation.PSObject> unused)
        {
        }

        #endregion
    }
}
