/*
 * Wraps the Get-DSGlobalBeacons PowerShell command, filtered by one BeaconType. ExtractResult then
 * maps the Beacons collection of the returned object into BeaconDTO entries.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class GetBeaconsCommand : PowerShellCommandWithResultBase
    {
        public GetBeaconsCommand(BeaconType beaconType)
        {
            this.CommandText = "Get-DSGlobalBeacons";

            // The enum is passed by its member name through ToString, not as its numeric value.
            this.Parameters.Add("BeaconType", beaconType.ToString());

            this.Beacons = new List<BeaconDTO>();
        }

        public List<BeaconDTO> Beacons { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            // Entries are appended, so repeated extraction on one instance accumulates beacons.
            this.Beacons.AddRange(
                result.GetValues<PSObject>("Beacons").Select(Utilities.ExtractBeacon));
        }
    }
}
