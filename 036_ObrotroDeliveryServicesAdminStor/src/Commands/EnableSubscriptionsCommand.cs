/*
 * Prepares an Enable-DSSubscriptions call for a single store, addressed by IIS site id and virtual
 * path, and discards its output. Its parameter names are SiteId and VirtualPath, as in
 * DisableSubscriptionsCommand, whereas the endpoint commands use StoreServiceSiteId and
 * StoreServiceVirtualPath.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class EnableSubscriptionsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public EnableSubscriptionsCommand(IISSiteDetails storeSiteDetails)
        {
            BuildParameters(storeSiteDetails);
        }

        private void BuildParameters(IISSiteDetails storeSiteDetails)
        {
            Parameters.Add("SiteId", storeSiteDetails.Id);
            Parameters.Add("VirtualPath", storeSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Enable-DSSubscriptions"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
