/*
 * Runs Get-DSGlobalServicesUsingGateway for one gateway ID. Unlike the single-result commands, it
 * receives a collection of result objects and turns each into a ServiceRef-to-Name pair in
 * Services.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class GetServicesUsingGatewayCommand : PowerShellCommandWithResultsBase
    {
        public GetServicesUsingGatewayCommand(string gatewayID)
        {
            this.CommandText = "Get-DSGlobalServicesUsingGateway";
            this.Parameters.Add("GatewayID", gatewayID);
            this.Services = new Dictionary<string, string>();
        }

        public IDictionary<string, string> Services { get; private set; }

        protected override void ExtractResults(Collection<PSObject> result)
        {
            foreach (var psService in result)
            {
                var serviceRef = psService.GetStringValue("ServiceRef");
                var serviceName = psService.GetStringValue("Name");
                // Dictionary.Add throws ArgumentException if two results share a ServiceRef, and
                // ArgumentNullException if ServiceRef is null. The exception leaves the loop at
                // the first such row, and earlier pairs stay in Services.
                this.Services.Add(serviceRef, serviceName);
            }
        }
    }
}
