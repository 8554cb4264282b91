/*
 * Reads the trusted URL list for one receiver site, which is identified by its site ID and virtual
 * path. SetResult takes the TrustedUrls member of the first returned object, turns each entry into
 * a string and appends them to TrustedUrls.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class GetAppShortcutsTrustedUrlsCommand : PowerShellCommandBase, IPowerShellCommand
    {       
        public GetAppShortcutsTrustedUrlsCommand(IISSiteDetails iisSiteDetails)
        {
            // The list is created before any result arrives, so callers read an empty list when
            // the command returns nothing.
            this.TrustedUrls = new List<string>();
            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public List<string> TrustedUrls { get; private set; }

        public string CommandText
        {
            get
            {
                return "Get-DSAppShortcutsTrustedUrls";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Only results[0] is read, and any further returned objects are ignored. Because
            // AddRange appends, calling SetResult twice leaves both sets of URLs in the list.
            var trustedDomains = GetAppShortcutUrls(PowerShellObjectExtensions.GetValues<object>(results[0], "TrustedUrls"));
            this.TrustedUrls.AddRange(trustedDomains);
        }

        private static IEnumerable<string> GetAppShortcutUrls(IEnumerable<object> appShortcutUrls)
        {
            // Each entry is turned into text with ToString; a null member value gives an empty
            // sequence here, so the list stays empty.
            return appShortcutUrls == null ? Enumerable.Empty<string>() : appShortcutUrls.Select(url => url.ToString()).ToList();
        }
    }
}
