/*
 * Sets a receiver site's authentication mode through a command made only of parameters, keyed by
 * the site ID and virtual path. The output is ignored.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class UpdateAuthProtocolsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAuthProtocolsCommand(IISSiteDetails receiverSiteDetails, bool useOnlyAGSSO)
        {
            this.Parameters.Add("SiteId", receiverSiteDetails.Id);
            this.Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
            // true sends "AGSSO" and false sends "Auto". GetSitesSummaryCommand maps "AGSSO" back
            // to ContextSwitch and any other value to PassThrough, so false reads back as
            // PassThrough.
            this.Parameters.Add("AuthenticationMode", useOnlyAGSSO ? "AGSSO" : "Auto");
        }

        public string CommandText
        {
            get
            {
                return "Update-DSWebReceiverAuthProtocols";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
