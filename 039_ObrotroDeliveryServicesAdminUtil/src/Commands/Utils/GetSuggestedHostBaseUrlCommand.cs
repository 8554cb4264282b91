/*
 * Sends a site id to Get-DSSuggestedHostBaseUrl and stores the hostBaseUrl member of the first
 * result. With no result, SuggestedHostBaseUrl stays null.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class GetSuggestedHostBaseUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetSuggestedHostBaseUrlCommand(long siteId)
        {
            // The id is passed as given, with no check of its value.
            Parameters.Add("SiteId", siteId);
        }

        public string CommandText { get { return "Get-DSSuggestedHostBaseUrl"; } }

        public string SuggestedHostBaseUrl { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
                return;
            
            SuggestedHostBaseUrl = results[0].GetStringMemberValue("hostBaseUrl");
        }
    }
}
