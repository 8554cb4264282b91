namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class GetServicesCommand : PowerShellCommandWithResultBase
    {
        /// <summary>
        /// Takes no parameters, so every configured service is requested. The list starts empty
        /// and is filled by ExtractResult.
        /// </summary>
        public GetServicesCommand()
        {
            this.CommandText = "Get-DSGlobalServices";
            this.Services = new List<ServiceDTO>();
        }

        public List<ServiceDTO> Services { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            this.Services.AddRange(
                result.GetValues<PSObject>("Services").Select(Utilities.ExtractService));
        }
    }
}
