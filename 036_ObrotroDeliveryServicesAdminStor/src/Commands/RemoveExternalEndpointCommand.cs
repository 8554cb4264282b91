/*
 * Builds a Remove-DSStoreExternalEndpoint call naming one endpoint id on the store addressed by
 * IIS site id and virtual path. It uses the same site parameter names as
 * AddExternalEndpointCommand, and names the endpoint only by the Id that command sends.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class RemoveExternalEndpointCommand : PowerShellCommandNoResultBase
    {
        public RemoveExternalEndpointCommand(IISSiteDetails iisSiteDetails, string endpointId)
        {
            CommandText = "Remove-DSStoreExternalEndpoint";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("Id", endpointId);
        }
    }
}
