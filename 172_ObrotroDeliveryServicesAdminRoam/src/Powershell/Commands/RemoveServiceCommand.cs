/*
 * Names the Remove-DSGlobalService command and sends only the service's ID as ServiceId; its
 * ServiceRef and other fields are not passed.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class RemoveServiceCommand : PowerShellCommandNoResultBase
    {
        public RemoveServiceCommand(ServiceDTO service)
        {
            CommandText = "Remove-DSGlobalService";
            Parameters.Add("ServiceId", service.ID);
        }
    }
}
