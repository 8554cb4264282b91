/*
 * Updates a relying party certificate on the authentication service at a site id and virtual path.
 * certificateId selects the entry to change, and the new certificate's Thumbprint is sent as its
 * value. Output is ignored.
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
    public class UpdateAuthenticationRelyingPartyCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAuthenticationRelyingPartyCertificate(IISSiteDetails authLocation, string certificateId, ICertificate certificate)
        {
            BuildParameters(authLocation, certificateId, certificate);
        }

        /// <summary>
        /// Unlike the remove command, this one sends no relying service id; the certificate id
        /// alone names the entry. authLocation and certificate must both be non-null.
        /// </summary>
        void BuildParameters(IISSiteDetails authLocation, string certificateId, ICertificate certificate)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            Parameters.Add("RelyingCertificateId", certificateId);
            Parameters.Add("RelyingCertificateThumbprint", certificate.Thumbprint);
        }

        public string CommandText
        {
            get { return "Update-DSAuthenticationRelyingPartyCertificate"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
