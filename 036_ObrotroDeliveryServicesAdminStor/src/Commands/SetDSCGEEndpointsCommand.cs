/*
 * Builds a Set-DSCGEEndpoints call for the store at the given IIS site id and virtual path. The
 * serverUrl argument is sent under the parameter name AppControllerUrl, and no result is read
 * back.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class SetDSCGEEndpointsCommand : PowerShellCommandNoResultBase
    {
        public SetDSCGEEndpointsCommand(IISSiteDetails iisSiteDetails, string serverUrl)
        {
            CommandText = "Set-DSCGEEndpoints";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("AppControllerUrl", serverUrl);
        }
    }    
}
