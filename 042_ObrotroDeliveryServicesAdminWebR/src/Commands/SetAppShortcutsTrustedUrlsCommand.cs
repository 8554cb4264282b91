/*
 * Builds the command that writes a receiver site's trusted URL list, with the site addressed by
 * its ID and virtual path. The output is ignored.
 */
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    public class SetAppShortcutsTrustedUrlsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetAppShortcutsTrustedUrlsCommand(IISSiteDetails iisSiteDetails, List<string> trustedUrls, bool toAppend)
        {
            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            this.Parameters.Add("TrustedUrls", trustedUrls);
            // The flag is passed on unchanged as ToAppend, and this class does not interpret it or
            // the URL list.
            this.Parameters.Add("ToAppend", toAppend);
        }

        public string CommandText
        {
            get
            {
                return "Set-DSAppShortcutsTrustedUrls";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
