/*
 * Wraps the Set-DSNewClusterEnvironment cmdlet. It turns a base URL, a ServerInfo and an IIS site
 * id into four named parameters, and the cmdlet's output is ignored.
 */
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class SetNewClusterEnvironmentCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Unlike RemoveClusterMemberCommand, these arguments are not checked. serverInfo must be
        /// non-null because its Hostname and MachineName are read here.
        /// </summary>
        public SetNewClusterEnvironmentCommand(string hostBaseUrl, ServerInfo serverInfo, long iisSiteId)
        {            
            Parameters.Add("hostBaseUrl", hostBaseUrl);
            Parameters.Add("hostname", serverInfo.Hostname);
            Parameters.Add("servername", serverInfo.MachineName);
            Parameters.Add("siteId", iisSiteId);
        }

        public string CommandText {
            get { return "Set-DSNewClusterEnvironment"; }
        }

        public void SetResult(Collection<PSObject> unused)
        {
        }
    }
}
