/*
 * Runs Get-DSGlobalService for a single service reference and keeps the service read from its
 * result.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class GetServiceCommand : PowerShellCommandWithResultBase
    {
        /// <summary>
        /// Service stays null when no service has the reference.
        /// </summary>
        public GetServiceCommand(string serviceRef)
        {
            this.CommandText = "Get-DSGlobalService";
            this.Parameters.Add("ServiceRef", serviceRef);
        }

        public ServiceDTO Service { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            // GetServicesCommand uses the same conversion on each item of its Services value, so a
            // single service and a listed one are read the same way.
            this.Service = Utilities.ExtractService(result);
        }
    }
}
