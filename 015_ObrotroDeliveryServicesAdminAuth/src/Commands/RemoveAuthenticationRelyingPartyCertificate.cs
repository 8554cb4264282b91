/*
 * Builds the Remove-DSAuthenticationRelyingPartyCertificate call. The authentication service's
 * site id and virtual path locate the service, and the relying service id and certificate id name
 * the certificate entry within it. SetResult discards whatever the command returns.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    /// <summary>
    /// Remove a relying party certificate
    /// </summary>
    [Localizable(false)]
    public class RemoveAuthenticationRelyingPartyCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveAuthenticationRelyingPartyCertificate(IISSiteDetails authLocation, string relyingPartyId, string certificateId)
        {
            BuildParameters(authLocation, relyingPartyId, certificateId);
        }

        /// <summary>
        /// authLocation must be non-null because its Id and VirtualPath are read here. Both string
        /// ids are passed through unchanged, without checks.
        /// </summary>
        void BuildParameters(IISSiteDetails authLocation, string relyingPartyId, string certificateId)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            Parameters.Add("RelyingServiceId", relyingPartyId);
            Parameters.Add("RelyingCertificateId", certificateId);
        }

        public string CommandText
        {
            get { return "Remove-DSAuthenticationRelyingPartyCertificate"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
