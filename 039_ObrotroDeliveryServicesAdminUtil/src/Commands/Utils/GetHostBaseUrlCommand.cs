/*
 * Runs Get-DSHostBaseUrl without parameters and reads the hostBaseUrl and siteId members of the
 * first result. With no result, HostBaseUrl stays null and SiteId stays 0.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class GetHostBaseUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText { get { return "Get-DSHostBaseUrl"; } }

        public string HostBaseUrl { get; protected set; }
        public long SiteId { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
                return;
            
            HostBaseUrl = results[0].GetStringMemberValue("hostBaseUrl");
            // Both values come from the same result object, so they describe the same site.
            SiteId = results[0].GetLongMemberValue("siteId");
        }
        
    }
}
