/*
 * Asks the Get-DSClusterMemberCertificateThumbprint script for the certificate thumbprint of one
 * server, identified by host name. The constructor supplies the hostName parameter. After the run,
 * SetResult copies the CertificateThumbprint string from the first result into
 * CertificateThumbprint. That property stays null if the script returns nothing.
 */
using System;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    /// <summary>
    /// Encapsulates the functionality of retriving a certificate thumbprint for a server with the specified hostname.
    /// </summary>
    public class GetClusterMemberCertificateThumbprintCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Rejects a null serverInfo up front. An empty or null Hostname is not checked and is
        /// passed on as is.
        /// </summary>
        public GetClusterMemberCertificateThumbprintCommand(ServerInfo serverInfo)
        {
            // Check for null references
            if (serverInfo == null)
            {
                throw new ArgumentNullException("serverInfo");
            }

            // Only the host name is sent; the other fields of serverInfo play no part.
            Parameters.Add("hostName", serverInfo.Hostname);
        }

        #endregion

        #region PROPERTIES

        public string CertificateThumbprint { get; set; }

        #endregion PROPERTIES

        #region METHODS
        public string CommandText
        {
            get { return "Get-DSClusterMemberCertificateThumbprint"; }
        }

        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // The value is read as a plain string member, so no PSObject unwrapping or contract
            // cast is needed here.
            this.CertificateThumbprint = PowerShellObjectUtils.GetStringMemberValue(results[0], "CertificateThumbprint");
        }

        #endregion METHODS
    }
}
