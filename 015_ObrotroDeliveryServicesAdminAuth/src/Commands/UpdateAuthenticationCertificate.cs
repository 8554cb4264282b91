/*
 * Builds the Update-DSAuthenticationCertificate call for the authentication service at a site id
 * and virtual path. Only the new certificate's thumbprint is sent, and the command's output is
 * ignored.
 */
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateAuthenticationCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAuthenticationCertificate(IISSiteDetails authLocation, ICertificate certificate)
        {
            BuildParameters(authLocation, certificate);
        }

        void BuildParameters(IISSiteDetails authLocation, ICertificate certificate)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            // certificate must be non-null. Only its Thumbprint is read, so nothing else about the
            // certificate reaches the command.
            Parameters.Add("Thumbprint", certificate.Thumbprint);
        }

        public string CommandText
        {
            get { return "Update-DSAuthenticationCertificate"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
