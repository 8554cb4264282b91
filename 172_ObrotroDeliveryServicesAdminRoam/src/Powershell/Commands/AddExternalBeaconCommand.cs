/*
 * Names the Add-DSGlobalExternalBeacon command and passes one beacon's ID and Address as BeaconId
 * and BeaconAddress, read when the object is constructed.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class AddExternalBeaconCommand : PowerShellCommandNoResultBase
    {
        /// <summary>
        /// A null beacon throws NullReferenceException here, before any command can run.
        /// </summary>
        public AddExternalBeaconCommand(BeaconDTO beacon)
        {
            CommandText = "Add-DSGlobalExternalBeacon";
            Parameters.Add("BeaconId", beacon.ID);
            Parameters.Add("BeaconAddress", beacon.Address);
        }
    }
}
