/*
 * Names the Add-DSGlobalExternalBeaconsFromGateways command and passes the whole gateway list
 * under the single parameter Gateways.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    /// <summary>
    /// Localizable(false) marks the command name and parameter strings as not meant for
    /// translation.
    /// </summary>
    [Localizable(false)]
    public class AddBeaconsFromGatewaysCommand : PowerShellCommandNoResultBase
    {
        public AddBeaconsFromGatewaysCommand(List<GatewayDTO> gateways)
        {
            CommandText = "Add-DSGlobalExternalBeaconsFromGateways";
            Parameters.Add("Gateways", gateways);
        }
    }
}
