namespace Obrotro.DeliveryServices.ClusterService.PowerShell.Commands
{
    using System;
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// This class implements interface members ICommand and IPowerShellCommand
    /// and exposes a method to execute an existing PowerShell command.
    /// The command Remove-DSClusterMember is exposed as a .NET method.
    /// </summary>
    public class RemoveClusterMemberCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveClusterMemberCommand"/> class.
        /// </summary>
        /// <param name="serverInfo">The server to be removed from the cluster</param>
        public RemoveClusterMemberCommand(ServerInfo serverInfo)
        {
            // The null check runs before the hostname is read so the caller gets a named argument
            // error.
            if (serverInfo == null)
            {
                throw new ArgumentNullException("serverInfo");
            }

            // Only the hostname identifies the member to remove; the machine name is not sent.
            this.Parameters.Add("hostName", serverInfo.Hostname);
        }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value> The command text. </value>
        public string CommandText
        {
            get
            {
                // This name must match a function exported by the loaded module.
                return "Remove-DSClusterMember";
            }
        }

        /// <summary>
        /// PowerShell command expecting no data.
        /// </summary>
        /// <param name="results"> Results obtained from the PowerShell invocation. </param>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
