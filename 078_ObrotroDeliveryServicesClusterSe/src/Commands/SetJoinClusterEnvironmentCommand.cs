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
    /// The command Set-DSJoinClusterEnvironment is exposed as a .NET method.
    /// </summary>
    public class SetJoinClusterEnvironmentCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetJoinClusterEnvironmentCommand"/> class.
        /// </summary>
        /// <param name="hostBaseUrl">The cluster IIS web site's base url</param>
        /// <param name="siteId">The cluster IIS web site's id</param>
        /// <param name="authorizer">The authorizer</param>
        /// <param name="authorizerCertificateThumbprint">Authorizer Cert Thumbprint</param>
        /// <param name="joiner">The joiner</param>
        /// <param name="joinerCertificateThumbprint">Joiner Cert Thumbprint</param>
        public SetJoinClusterEnvironmentCommand(string hostBaseUrl,
            long siteId,
            ServerInfo authorizer,
            string authorizerCertificateThumbprint,
            ServerInfo joiner,
            string joinerCertificateThumbprint)
        {
            // An empty URL is rejected too, though the exception type reports it as null.
            if (string.IsNullOrEmpty(hostBaseUrl))
            {
                throw new ArgumentNullException("hostBaseUrl");
            }

            // The authorizer and joiner are checked before any parameter is added, so no partial
            // parameter set is built.
            if (authorizer == null)
            {
                throw new ArgumentNullException("authorizer");
            }

            if (joiner == null)
            {
                throw new ArgumentNullException("joiner");
            }

            // Parameter names are the script's parameter names, so renaming one here breaks
            // binding in the script.
            this.Parameters.Add("hostBaseUrl", hostBaseUrl);
            this.Parameters.Add("siteId", siteId);

            this.Parameters.Add("authorizerServerName", authorizer.MachineName);
            this.Parameters.Add("authorizerHostname", authorizer.Hostname);
            this.Parameters.Add("joinerServerName", joiner.MachineName);
            this.Parameters.Add("joinerHostname", joiner.Hostname);
            // Thumbprints are not checked and pass through as given, including null or empty.
            this.Parameters.Add("authorizerCertificateThumbprint", authorizerCertificateThumbprint);
            this.Parameters.Add("joinerCertificateThumbprint", joinerCertificateThumbprint);
        }

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value> The command text. </value>
        public string CommandText
        {
            get
            {
                return "Set-DSJoinClusterEnvironment";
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
