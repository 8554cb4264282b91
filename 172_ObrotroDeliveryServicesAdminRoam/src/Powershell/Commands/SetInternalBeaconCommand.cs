/*
 * Names the Set-DSGlobalInternalBeacon command with one beacon's ID and Address, under the same
 * parameter names AddExternalBeaconCommand uses; only the command name differs.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetInternalBeaconCommand : PowerShellCommandNoResultBase
    {
        public SetInternalBeaconCommand(BeaconDTO beacon)
        {
            CommandText = "Set-DSGlobalInternalBeacon";
            Parameters.Add("BeaconId", beacon.ID);
            Parameters.Add("BeaconAddress", beacon.Address);
        }
    }
}
