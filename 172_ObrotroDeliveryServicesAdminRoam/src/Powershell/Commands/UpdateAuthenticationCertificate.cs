/*
 * Names the Update-DSRoamingAuthenticationCertificate command with a certificate ID and that
 * certificate's thumbprint. It implements IPowerShellCommand itself, with a constant CommandText
 * and a SetResult that ignores whatever the command returns.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateAuthenticationCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Only the thumbprint is sent, not the certificate object; a null certificate throws when
        /// Thumbprint is read.
        /// </summary>
        public UpdateAuthenticationCertificate(string serviceTokenCertificateId, ICertificate serviceTokenCertificate)
        {
            Parameters.Add("AuthCertificateId", serviceTokenCertificateId);
            Parameters.Add("AuthCertificateThumbprint", serviceTokenCertificate.Thumbprint);
        }

        public string CommandText
        {
            get { return("Update-DSRoamingAuthenticationCertificate"); }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
