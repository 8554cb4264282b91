/*
 * Fetches one URL for a receiver site. It passes the site ID and virtual path as parameters and
 * stores the AppShortcutsViewUrl string member of the first returned object.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class GetAppShortcutsViewUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetAppShortcutsViewUrlCommand(IISSiteDetails iisSiteDetails)
        {
            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        /// <summary>
        /// Stays null when the command returns no result, because SetResult then leaves it unset.
        /// </summary>
        public string AppShortcutsViewUrl { get; private set; }

        public string CommandText
        {
            get
            {
                return "Get-DSAppShortcutsViewUrl";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Returned objects after the first are not examined.
            this.AppShortcutsViewUrl = PowerShellObjectExtensions.GetStringValue(results[0], "AppShortcutsViewUrl");
        }
    }
}
