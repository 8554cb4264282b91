/*
 * Sends an HTML5 setting for one receiver site through a command made only of parameters, keyed by
 * the site ID and virtual path. SetResult discards the output.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class UpdateHTML5ConfigCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateHTML5ConfigCommand(IISSiteDetails receiverSiteDetails, string html5Setting)
        {
            this.BuildParameters(receiverSiteDetails, html5Setting);
        }

        private void BuildParameters(IISSiteDetails receiverSiteDetails, string html5Setting)
        {
            this.Parameters.Add("SiteId", receiverSiteDetails.Id);
            this.Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
            // The string goes out unchecked under the name HTML5Set. GetSitesSummaryCommand reads
            // a site's current value from the differently named HTML5Configuration member into
            // HTML5Setting.
            this.Parameters.Add("HTML5Set", html5Setting);
        }

        public string CommandText
        {
            get
            {
                return "Update-DSWebReceiverHTML5Config";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
