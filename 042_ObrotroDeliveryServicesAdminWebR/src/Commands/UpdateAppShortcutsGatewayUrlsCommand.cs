/*
 * Builds a command, made only of parameters, for the store behind a SiteSummary. It sends the
 * store's IIS site ID and virtual path, and no output is read.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class UpdateAppShortcutsGatewayUrlsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAppShortcutsGatewayUrlsCommand(SiteSummary siteSummary)
        {
            // These parameter names carry a Store prefix, StoreSiteId and StoreVirtualPath, unlike
            // the SiteId and VirtualPath used by most of these commands. IISSiteDetails must not
            // be null.
            this.Parameters.Add("StoreSiteId", siteSummary.IISSiteDetails.Id);
            this.Parameters.Add("StoreVirtualPath", siteSummary.IISSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get
            {
                return "Update-DSAppShortcutGatewaysUrl";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
