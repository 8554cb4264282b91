/*
 * Builds a Remove-DSCGEEndpoints call for the store at the given IIS site id and virtual path; it
 * takes no other input and its results are not read.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class RemoveDSCGEEndpointsCommand : PowerShellCommandNoResultBase
    {
        public RemoveDSCGEEndpointsCommand(IISSiteDetails iisSiteDetails)
        {
            CommandText = "Remove-DSCGEEndpoints";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
        }
    }
}
