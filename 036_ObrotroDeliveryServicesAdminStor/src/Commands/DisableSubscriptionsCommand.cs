/*
 * Prepares a Disable-DSSubscriptions call for a single store, addressed only by its IIS site id
 * and virtual path, and reads nothing back from it. It sends the same two parameters, under the
 * same names, as EnableSubscriptionsCommand.
 */
using System.ComponentModel;
using System.Management.Automation;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class DisableSubscriptionsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public DisableSubscriptionsCommand(IISSiteDetails storeSiteDetails)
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
            get { return "Disable-DSSubscriptions"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
