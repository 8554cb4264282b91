/*
 * Gives a general-settings view model a contract: the gateway data object, the gateway names in
 * use, and two flags for the password and deployment-mode options.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
#pragma warning restore 1587
#pragma warning disable 1591
    public interface IGeneralSettingsViewModel
    {
        bool AGBasicPasswordRequired { get; }
        ExtendedGatewayDTO GatewayDTO { get; }
        /// <summary>
        /// The only member here with a setter, so callers can replace the whole list.
        /// </summary>
        List<string> GatewayNamesInUse { get; set; }
        bool CanChangeDeploymentMode { get; }
    }
#pragma warning restore 1591
}
