/*
 * Names the Update-DSGlobalGateway command and passes the whole GatewayDTO as one Gateway
 * parameter, unlike the add commands, which send its fields one by one.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;


namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateGatewayCommand : PowerShellCommandNoResultBase
    {
        public UpdateGatewayCommand(GatewayDTO gateway)
        {
            CommandText = "Update-DSGlobalGateway";
            Parameters.Add("Gateway", gateway);
        }
    }
}
