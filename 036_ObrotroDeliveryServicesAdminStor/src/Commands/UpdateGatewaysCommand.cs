/*
 * Builds an Update-DSStoreGateways call that sends a store's whole gateway collection in one
 * invocation, together with its IIS site id and virtual path. Parameters are fixed in the
 * constructor, and SetResult ignores the cmdlet's output.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateGatewaysCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateGatewaysCommand(IISSiteDetails iisSiteDetails, IEnumerable<Gateway> gateways)
        {
            BuildParameters(iisSiteDetails, gateways);
        }

        // ReSharper disable IdentifierTypo
        private void BuildParameters(IISSiteDetails storeSiteDetails, IEnumerable<Gateway> gateways)
        {
            Parameters.Add("StoreServiceSiteId", storeSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", storeSiteDetails.VirtualPath);
            // ToArray enumerates the gateways right here, so later changes to the source
            // collection are not seen, and a lazy sequence is evaluated only once.
            Parameters.Add("Gateways", gateways.ToArray());
        }
        // ReSharper restore IdentifierTypo

        public string CommandText
        {
            get { return "Update-DSStoreGateways"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
