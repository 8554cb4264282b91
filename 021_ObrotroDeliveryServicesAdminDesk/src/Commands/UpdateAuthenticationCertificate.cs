/*
 * Wraps one PowerShell command that updates the desktop appliances' authentication certificate.
 * The constructor loads the inherited parameters from an id and a thumbprint, CommandText names
 * the cmdlet, and SetResult ignores the command's output.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.DesktopAppliance.PowerShell.Commands
{
    [System.ComponentModel.Localizable(false)]
    public class UpdateAuthenticationCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAuthenticationCertificate(string serviceTokenCertificateId, ICertificate serviceTokenCertificate)
        {
            BuildParameters(serviceTokenCertificateId, serviceTokenCertificate);
        }

        public string CommandText
        {
            get { return @"Update-DSDesktopAppliancesAuthenticationCertificate"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }

        private void BuildParameters(string serviceTokenCertificateId, ICertificate serviceTokenCertificate)
        {
            Parameters.Add("AuthCertificateId", serviceTokenCertificateId);
            // The certificate is read here, during construction, so a null certificate throws
            // before any command runs.
            Parameters.Add("AuthCertificateThumbprint", serviceTokenCertificate.Thumbprint);
        }
    }
}
