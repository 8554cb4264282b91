/*
 * Names the Add-DSGlobalService command and copies the service's reference, ID, description, name
 * and address into parameters prefixed "Service", read once at construction.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class AddServiceCommand : PowerShellCommandNoResultBase
    {
        public AddServiceCommand(ServiceDTO service)
        {
            CommandText = "Add-DSGlobalService";
            Parameters.Add("ServiceRef", service.ServiceRef);
            Parameters.Add("ServiceId", service.ID);
            Parameters.Add("ServiceDescription", service.Description);
            Parameters.Add("ServiceName", service.Name);
            Parameters.Add("ServiceAddress", service.Address);
            // ServiceType is sent as its enum member name from ToString, not through ToDTOString,
            // so Store is sent as "Store" rather than "store".
            Parameters.Add("ServiceType", service.ServiceType.ToString());
        }
    }
}
