/*
 * Base for commands whose PowerShell output describes an authentication service. Subclasses supply
 * the command text, and in SetResult they can turn each returned object into an
 * AuthenticationSiteSummary with CreateSummary. Member values are read through
 * PowerShellObjectUtils, the IIS site details through IISUtils, and the protocol list through
 * ProtocolsParser, the same parser the update cmdlet uses.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public abstract class AuthenticationServiceSummaryCommandBase : PowerShellCommandBase, IPowerShellCommand
    {
        public abstract string CommandText { get; }
        public abstract void SetResult(Collection<PSObject> results);

        protected AuthenticationSiteSummary CreateSummary(PSObject psObject)
        {
            var iisCert = PowerShellObjectUtils.GetCertificateMemberValue(psObject, "IISCertificate");
            var tokenCert = PowerShellObjectUtils.GetCertificateMemberValue(psObject, "ServiceTokenCertificate");

            // Certificates are wrapped in Certificate only when the member is present; otherwise
            // the summary property stays null.
            var summary = new AuthenticationSiteSummary
            {
                Url = PowerShellObjectUtils.GetStringMemberValue(psObject, "Url"),
                ServiceTokenIssuerUrl = PowerShellObjectUtils.GetStringMemberValue(psObject, "TokenIssuerUrl"),
                IISSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                ServiceId = PowerShellObjectUtils.GetStringMemberValue(psObject, "ServiceId"),
                ServiceTokenCertificate = tokenCert != null ? new Certificate(tokenCert) : null,
                ServiceTokenCertificateId = PowerShellObjectUtils.GetStringMemberValue(psObject, "ServiceTokenCertificateId"),
                IISCertificate = iisCert != null ? new Certificate(iisCert) : null,
                Protocols = GetProtocols(psObject),
                UseHttps = PowerShellObjectUtils.GetBoolMemberValue(psObject, "UseHttps")
            };
            summary.MerchandisingServers.AddRange(GetMerchandisingServers(psObject));
            return summary;
        }

        private static List<AuthenticationProtocol> GetProtocols(PSObject psObject)
        {
            // The Protocols member must hold an object array, or the cast throws
            // InvalidCastException.
            return ProtocolsParser.Parse((object[])PowerShellObjectUtils.GetMemberValue(psObject, "Protocols"));
        }

        private static IEnumerable<string> GetMerchandisingServers(PSObject psObject)
        {
            var memberValue = (object[])PowerShellObjectUtils.GetMemberValue(psObject, "MerchandisingServerUrls");
            // Each server URL is taken as the ToString of its element; a null member value makes
            // ToList throw ArgumentNullException.
            return memberValue.ToList().Select(server => server.ToString()).ToList();
        }
    }
}
