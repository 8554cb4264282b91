/*
 * Points a receiver site at a new store URL through a command made only of parameters, keyed by
 * the site's ID and virtual path. The output is not read.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class UpdateStoreUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateStoreUrlCommand(IISSiteDetails receiverSiteDetails, string storeUrl)
        {
            this.BuildParameters(receiverSiteDetails, storeUrl);
        }

        private void BuildParameters(IISSiteDetails receiverSiteDetails, string storeUrl)
        {
            this.Parameters.Add("SiteId", receiverSiteDetails.Id);
            this.Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
            // storeUrl is passed as given, with no validation or trimming, under StoreUrl. That is
            // the same member name GetSitesSummaryCommand reads into a summary's StoreUrl.
            this.Parameters.Add("StoreUrl", storeUrl);
        }

        public string CommandText
        {
            get
            {
                return "Update-DSWebReceiverStoreUrl";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
