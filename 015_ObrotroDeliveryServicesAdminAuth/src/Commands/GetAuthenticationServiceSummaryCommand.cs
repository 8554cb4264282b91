/*
 * Queries a single authentication service, identified by IIS site id and virtual path, and turns
 * the first returned object into Summary through CreateSummary. Summary is set to null when there
 * is no result.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class GetAuthenticationServiceSummaryCommand : AuthenticationServiceSummaryCommandBase
    {
        public GetAuthenticationServiceSummaryCommand(long siteId, string virtualPath)
        {
            Parameters.Add("SiteId", siteId);
            Parameters.Add("VirtualPath", virtualPath);
        }

        public override string CommandText
        {
            get { return "Get-DSAuthenticationServiceSummary"; }
        }

        public AuthenticationSiteSummary Summary { get; set; }

        public override void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                // Reset rather than left alone, so a summary from an earlier call does not survive
                // an empty result.
                Summary = null;
                return;
            }

            // Only the first object is used; any further results are ignored.
            var firstResult = results[0];

            Summary = CreateSummary(firstResult);
        }
    }
}
