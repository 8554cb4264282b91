/*
 * Wraps the Remove-DSClusterMember cmdlet for one server. The constructor passes the hostname as
 * the hostName parameter, and SetResult discards the output.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    public class RemoveClusterMemberCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveClusterMemberCommand( string serverHostname )
        {
            // An empty string is rejected with ArgumentNullException just like null, so no command
            // can be built without a hostname.
            if (String.IsNullOrEmpty(serverHostname))
            {
                throw new ArgumentNullException("serverHostname");
            }

            this.Parameters.Add( "hostName", serverHostname );
        }

        public string CommandText
        {
            get { return "Remove-DSClusterMember"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
