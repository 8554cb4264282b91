/*
 * Builds an Add-DSStoreExternalEndpoint call that registers one endpoint, given by its id and URL,
 * on the store addressed by IIS site id and virtual path, with CommandText set in the constructor.
 */
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class AddExternalEndpointCommand : PowerShellCommandNoResultBase
    {
        public AddExternalEndpointCommand(IISSiteDetails iisSiteDetails, Endpoint endpoint)
        {
            CommandText = "Add-DSStoreExternalEndpoint";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("Id", endpoint.Id);
            Parameters.Add("Url", endpoint.Url);
            // Capabilities is optional: when it is null the parameter is left out entirely rather
            // than sent as an empty array.
            if (endpoint.Capabilities != null)
            {
                Parameters.Add("Capabilities", endpoint.Capabilities.ToArray());
            }
        }
    }
}
