/*
 * Lists the receiver sites by running a command with no parameters and turning each returned
 * PowerShell object into a SiteSummary. SetResult walks all results in order. For each one,
 * AddSiteSummary reads the URL, IIS site details, certificate, store URL, access flags, HTML5
 * setting and authentication mode from named members. All the summaries accumulate in one list
 * owned by the instance.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils.Certificates;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class GetSitesSummaryCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// The list is readonly and exposed directly by SiteSummaries, so callers see later
        /// additions. A second SetResult call appends to the list rather than replacing it.
        /// </summary>
        private readonly List<SiteSummary> siteSummaries = new List<SiteSummary>();

        public string CommandText
        {
            get
            {
                return "Get-DSWebReceiversSummary";
            }
        }

        public List<SiteSummary> SiteSummaries
        {
            get
            {
                return this.siteSummaries;
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            foreach (var psObject in results)
            {
                this.AddSiteSummary(psObject);
            }
        }

        private void AddSiteSummary(PSObject psObject)
        {
            // The certificate is read first so that a missing one gives a null IISCertificate
            // instead of a Certificate wrapped around null.
            var certificate = PowerShellObjectUtils.GetCertificateMemberValue(psObject, "IISCertificate");

            // LogonMethod uses an exact, case-sensitive match. An AuthenticationMode of "AGSSO"
            // gives ContextSwitch, while "Auto", "agsso" or any other value, including null, gives
            // PassThrough. UpdateAuthProtocolsCommand writes the same "AGSSO" string.
            var siteSummary = new SiteSummary
                                  {
                                      Url = PowerShellObjectUtils.GetStringMemberValue(psObject, "Url"),
                                      IISSiteDetails = IISUtils.GetIISSiteDetails(psObject),
                                      IISCertificate = certificate == null ? null : new Certificate(certificate),
                                      StoreUrl = PowerShellObjectUtils.GetStringMemberValue(psObject, "StoreUrl"),
                                      UseHttps = PowerShellObjectUtils.GetBoolMemberValue(psObject, "UseHttps"),
                                      LogonMethod = "AGSSO".Equals(PowerShellObjectUtils.GetStringMemberValue(psObject, "AuthenticationMode")) ? LogonMethod.ContextSwitch : LogonMethod.PassThrough,
                                      InternalAccess = PowerShellObjectUtils.GetBoolMemberValue(psObject, "InternalAccess"),
                                      ExternalAccess = PowerShellObjectUtils.GetBoolMemberValue(psObject, "ExternalAccess"),
                                      HTML5Setting = PowerShellObjectUtils.GetStringMemberValue(psObject, "HTML5Configuration")
                                  };
            this.siteSummaries.Add(siteSummary);
        }
    }
}
