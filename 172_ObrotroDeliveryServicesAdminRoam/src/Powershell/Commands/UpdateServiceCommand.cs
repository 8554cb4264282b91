namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// Writes the service's name, description, address and beacons over those of the configured
    /// service with the same reference; Updated says whether there was one.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class UpdateServiceCommand : PowerShellCommandWithResultBase
    {
        public UpdateServiceCommand(ServiceDTO service)
        {
            this.CommandText = "Update-DSGlobalService";
            this.Parameters.Add("Service", service);
        }

        public bool Updated { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            this.Updated = result.GetBoolValue("Updated");
        }
    }
}
