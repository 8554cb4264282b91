/*
 * Runs Get-DSAuthenticationServicesSummary with no parameters. Each returned PowerShell object
 * becomes an AuthenticationSiteSummary through the base class's CreateSummary and is appended to
 * Summaries.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class GetAuthServicesSummaryCommand : AuthenticationServiceSummaryCommandBase
    {
        /// <summary>
        /// Created once and only ever appended to, so a second SetResult call adds its summaries
        /// after those of the first.
        /// </summary>
        readonly List<AuthenticationSiteSummary> authSummaries = new List<AuthenticationSiteSummary>();

        public override string CommandText
        {
            get { return "Get-DSAuthenticationServicesSummary"; }
        }

        public List<AuthenticationSiteSummary> Summaries
        {
            get { return authSummaries; }
        }

        public override void SetResult(System.Collections.ObjectModel.Collection<PSObject> results)
        {
            // When the result check fails, the list is left as it was, which is empty if nothing
            // was added before.
            if (!results.HasResult())
            {
                return;
            }

            foreach (PSObject psObject in results)
            {
                Summaries.Add(CreateSummary(psObject));
            }
        }
    }
}
