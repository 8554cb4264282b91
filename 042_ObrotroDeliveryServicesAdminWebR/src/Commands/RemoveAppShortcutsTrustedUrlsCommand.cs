/*
 * Builds a command that removes the given URLs from a receiver site's trusted list, addressing the
 * site by its ID and virtual path. No output is read.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class RemoveAppShortcutsTrustedUrlsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveAppShortcutsTrustedUrlsCommand(IISSiteDetails iisSiteDetails, List<string> trustedUrlsToRemove)
        {
            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            // The list is passed as given, with no check here for null or emptiness.
            this.Parameters.Add("TrustedUrlsToRemove", trustedUrlsToRemove);
        }

        public string CommandText
        {
            get
            {
                return "Remove-DSAppShortcutsTrustedUrls";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
