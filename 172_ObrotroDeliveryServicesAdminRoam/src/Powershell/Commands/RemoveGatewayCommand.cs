/*
 * Names the Remove-DSGlobalGateway command and identifies the gateway only by its ID, sent as
 * GatewayId; the other gateway fields are not used.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class RemoveGatewayCommand : PowerShellCommandNoResultBase
    {
        public RemoveGatewayCommand(GatewayDTO gateway)
        {
            CommandText = "Remove-DSGlobalGateway";
            Parameters.Add("GatewayId", gateway.ID);
        }
    }
}
