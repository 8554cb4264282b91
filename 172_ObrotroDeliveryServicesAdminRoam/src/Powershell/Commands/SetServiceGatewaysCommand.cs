/*
 * Names the Set-DSGlobalServiceGateways command and sends a service reference together with the
 * gateways to assign to it, with the list passed as one Gateways parameter.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;


namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetServiceGatewaysCommand : PowerShellCommandNoResultBase
    {
        public SetServiceGatewaysCommand(string serviceRef, IList<GatewayDTO> gateways)
        {
            CommandText = "Set-DSGlobalServiceGateways";
            Parameters.Add("ServiceRef", serviceRef);
            Parameters.Add("Gateways", gateways);
        }
    }
}
