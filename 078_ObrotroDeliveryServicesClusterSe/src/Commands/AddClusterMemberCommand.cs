namespace Obrotro.DeliveryServices.ClusterService.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// This class implements interface members ICommand and IPowerShellCommand
    /// and exposes a method to execute an existing PowerShell command.
    /// The command Add-DSClusterMember is exposed as a .NET method.
    /// </summary>
    public class AddClusterMemberCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddClusterMemberCommand"/> class.
        /// </summary>
        /// <param name="joining">The server that's joining the cluster.</param>
        /// <param name="joinerCertificateThumbprint">Joiner Certificate's Thumbprint</param>
        public AddClusterMemberCommand(ServerInfo joining, string joinerCertificateThumbprint)
        {
            // A null joining server fails here with a NullReferenceException, since this
            // constructor does no argument check.
            this.Parameters.Add("hostName", joining.Hostname);
            this.Parameters.Add("serverName", joining.MachineName);
            // The thumbprint is passed as given, including null, and the script is left to reject
            // it.
            this.Parameters.Add("certificateThumbprint", joinerCertificateThumbprint);
        }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value> The command text. </value>
        public string CommandText
        {
            get
            {
                // This name must match a function exported by the module loaded for this command.
                return "Add-DSClusterMember";
            }
        }

        /// <summary>
        /// PowerShell command expecting no data.
        /// </summary>
        /// <param name="notUsed"> Results obtained from the PowerShell invocation. </param>
        public void SetResult(Collection<PSObject> notUsed)
        {
        }
    }
}
