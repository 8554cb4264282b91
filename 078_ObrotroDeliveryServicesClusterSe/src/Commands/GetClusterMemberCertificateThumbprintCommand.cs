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
    /// The command Get-DSClusterMemberCertificateThumbprint is exposed as a .NET method.
    /// </summary>
    public class GetClusterMemberCertificateThumbprintCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetClusterMemberCertificateThumbprintCommand"/> class.
        /// </summary>
        /// <param name="serverInfo">The server whose certificate's thumbprint is to be determined.</param>
        public GetClusterMemberCertificateThumbprintCommand(ServerInfo serverInfo)
        {
            // The check runs before the hostname is read, so the caller sees ArgumentNullException
            // rather than NullReferenceException.
            if (serverInfo == null)
            {
                throw new ArgumentNullException("serverInfo");
            }

            this.Parameters.Add("hostName", serverInfo.Hostname);
        }

        /// <summary>Gets or sets the certificate thumbprint.</summary>
        /// <value> The certificate's thumbprint. </value>
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value> The command text. </value>
        public string CommandText
        {
            get
            {
                return "Get-DSClusterMemberCertificateThumbprint";
            }
        }

        /// <summary>
        /// Sets the PowerShell command results.
        /// </summary>
        /// <param name="results"> Results obtained from the PowerShell invocation. </param>
        public void SetResult(Collection<PSObject> results)
        {
            // On empty output the property keeps its previous value, which is null for a new
            // command.
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Only the first result object is read; any further objects the script emits are
            // ignored.
            this.CertificateThumbprint = PowerShellObjectUtils.GetStringMemberValue(results[0], "CertificateThumbprint");
        }
    }
}
