/*
 * Names the Update-DSMerchandisingServerUrls command for one IIS site, sending its Id, its
 * VirtualPath and the allowed hosts. It implements IPowerShellCommand directly, with a constant
 * CommandText.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateMerchandisingServersCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateMerchandisingServersCommand(IISSiteDetails iisSiteDetails, IEnumerable<string> allowedHosts)
        {
            BuildParameters(iisSiteDetails, allowedHosts);
        }

        private void BuildParameters(IISSiteDetails iisSiteDetails, IEnumerable<string> allowedHosts)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);

            // ToList copies the hosts into a new list when the object is built, so later changes
            // to the source sequence are not sent; a null sequence throws here.
            Parameters.Add("MerchandisingServerUrls",allowedHosts.ToList());
        }

        public string CommandText
        {
            get { return "Update-DSMerchandisingServerUrls"; }
        }

        /// <summary>
        /// Left empty, so any objects the command returns are dropped.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {

        }
    }
}
