namespace Obrotro.DeliveryServices.ClusterService.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// This class implements interface members ICommand and IPowerShellCommand
    /// and exposes a method to execute an existing PowerShell command.
    /// The command Set-DSNewClusterEnvironment is exposed as a .NET method.
    /// </summary>
    public class SetNewClusterEnvironmentCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetNewClusterEnvironmentCommand"/> class.
        /// </summary>
        /// <param name="hostBaseUrl">The cluster IIS web site's http url</param>
        /// <param name="serverInfo">The primary node's hostname and Server Name</param>
        /// <param name="iisSiteId">The cluster IIS web site's id</param>
        public SetNewClusterEnvironmentCommand(string hostBaseUrl, ServerInfo serverInfo, long iisSiteId)
        {
            // Neither the URL nor the server info is checked, so a null server info throws
            // NullReferenceException here.
            this.Parameters.Add("hostBaseUrl", hostBaseUrl);
            this.Parameters.Add("hostname", serverInfo.Hostname);
            this.Parameters.Add("servername", serverInfo.MachineName);
            // The site id is passed as a long, matching the other commands that send a site id.
            this.Parameters.Add("siteId", iisSiteId);
        }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value> The command text. </value>
        public string CommandText
        {
            get
            {
                return "Set-DSNewClusterEnvironment";
            }
        }

        /// <summary>
        /// PowerShell command expecting no data.
        /// </summary>
        /// <param name="unused"> Results obtained from the PowerShell invocation. </param>
        public void SetResult(Collection<PSObject> unused)
        {
        }
    }
}
