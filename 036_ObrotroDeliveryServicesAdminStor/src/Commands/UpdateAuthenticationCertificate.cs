/*
 * Wraps Update-DSStoresAuthenticationCertificate. The constructor fixes the certificate id and the
 * certificate's thumbprint as parameters, and SetResult ignores the command's output.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateAuthenticationCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAuthenticationCertificate(string serviceTokenCertificateId, ICertificate serviceTokenCertificate)
        {
            BuildParameters(serviceTokenCertificateId, serviceTokenCertificate);
        }

        public string CommandText
        {
            get { return "Update-DSStoresAuthenticationCertificate"; }
        }
        
        private void BuildParameters(string serviceTokenCertificateId, ICertificate serviceTokenCertificate)
        {
            Parameters.Add("AuthCertificateId", serviceTokenCertificateId);
            // Only the thumbprint is sent. The certificate must be non-null when the command is
            // built, because its Thumbprint is read right away.
            Parameters.Add("AuthCertificateThumbprint", serviceTokenCertificate.Thumbprint);
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
