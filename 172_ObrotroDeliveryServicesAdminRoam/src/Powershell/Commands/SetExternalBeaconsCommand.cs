/*
 * Names the Set-DSGlobalExternalBeacons command and passes the whole beacon list as one Beacons
 * parameter, whereas AddExternalBeaconCommand sends a single beacon's ID and Address.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetExternalBeaconsCommand : PowerShellCommandNoResultBase
    {
        public SetExternalBeaconsCommand(List<BeaconDTO> beacons)
        {
            CommandText = "Set-DSGlobalExternalBeacons";
            Parameters.Add("Beacons", beacons);
        }
    }
}
