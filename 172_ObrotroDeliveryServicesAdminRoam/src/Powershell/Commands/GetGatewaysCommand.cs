/*
 * Runs Get-DSGlobalGateways with no parameters and converts the Gateways collection of the
 * returned object into GatewayDTO instances through Utilities.ExtractGateway.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class GetGatewaysCommand : PowerShellCommandWithResultBase
    {
        public GetGatewaysCommand()
        {
            this.CommandText = "Get-DSGlobalGateways";
            this.Gateways = new List<GatewayDTO>();
        }

        public List<GatewayDTO> Gateways { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            // ExtractGateway returns null for a null entry, so this list can hold null items. New
            // items are appended to earlier ones.
            this.Gateways.AddRange(
                result.GetValues<PSObject>("Gateways").Select(Utilities.ExtractGateway));
        }
    }
}
