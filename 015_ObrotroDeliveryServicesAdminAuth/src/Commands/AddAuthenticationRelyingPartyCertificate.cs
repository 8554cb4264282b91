/*
 * Wraps a call to the Add-DSAuthenticationRelyingPartyCertificate command, which registers a
 * relying party certificate with the authentication service at a given IIS site and virtual path.
 */
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils;

    [Localizable(false)]
    public class AddAuthenticationRelyingPartyCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public AddAuthenticationRelyingPartyCertificate(IISSiteDetails authLocation, string relyingPartyId, string certificateId, ICertificate certificate)
        {
            // Parameters are filled in the constructor, so an instance is ready to run as soon as
            // it is built; the certificate itself is passed only by its thumbprint.
            BuildParameters(authLocation, relyingPartyId, certificateId, certificate);
        }

        private void BuildParameters(IISSiteDetails authLocation, string relyingPartyId, string certificateId, ICertificate certificate)
        {
            this.Parameters.Add("SiteId", authLocation.Id);
            this.Parameters.Add("VirtualPath", authLocation.VirtualPath);
            this.Parameters.Add("RelyingServiceId", relyingPartyId);
            this.Parameters.Add("RelyingCertificateId", certificateId);
            this.Parameters.Add("RelyingCertificateThumbprint", certificate.Thumbprint);
        }

        public string CommandText
        {
            get { return "Add-DSAuthenticationRelyingPartyCertificate"; }
        }

        /// <summary>
        /// The command's output is ignored.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
