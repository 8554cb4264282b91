/*
 * Builds the command that removes a receiver tied to a store. It takes the site ID and virtual
 * path from the IISSiteDetails of a SiteSummary, and no output is read.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.ObjectModel;

    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using System.Management.Automation;

    public class RemoveSiteForStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveSiteForStoreCommand(SiteSummary siteSummary)
        {
            this.Parameters.Add("SiteId", siteSummary.IISSiteDetails.Id);
            // The virtual path goes out under the name StoreVirtualPath, not VirtualPath as in
            // most of these commands. siteSummary.IISSiteDetails must not be null, or construction
            // throws.
            this.Parameters.Add("StoreVirtualPath", siteSummary.IISSiteDetails.VirtualPath);
        }

        public void SetResult(Collection<PSObject> results)
        {
        }

        public string CommandText
        {
            get
            {
                return "Remove-DSWebReceiverForStore";
            }
        }
    }
}
