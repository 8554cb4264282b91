/*
 * Builds the command that removes a receiver site, passing only its site ID and virtual path.
 * SetResult ignores any output.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class RemoveSiteCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveSiteCommand(IISSiteDetails receiverSiteDetails)
        {
            // receiverSiteDetails must not be null, or construction throws. Both of its values are
            // read once, here.
            this.BuildParameters(receiverSiteDetails);
        }

        private void BuildParameters(IISSiteDetails receiverSiteDetails)
        {
            this.Parameters.Add("SiteId", receiverSiteDetails.Id);
            this.Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get
            {
                return "Remove-DSWebReceiver";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
