/*
 * Wraps the Add-DSClusterMember script command, sending the joining server's host name, machine
 * name and certificate thumbprint as named parameters.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class AddClusterMemberCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// A null joining argument throws here when its Hostname is read, before any parameter is
        /// added.
        /// </summary>
        public AddClusterMemberCommand(ExtendedServerInfo joining)
        {
            Parameters.Add("hostName", joining.Hostname);
            Parameters.Add("serverName", joining.MachineName);
            Parameters.Add("certificateThumbprint", joining.CertificateThumbprint);
        }

        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Add-DSClusterMember"; }
        }

        /// <summary>
        /// Any output of the script is discarded, so nothing is read back after the run.
        /// </summary>
        public void SetResult(Collection<System.Management.Automation.PSObject> notUsed)
        {
        }

        #endregion
    }
}
