namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class GetAccountsCommand : PowerShellCommandWithResultBase
    {
        /// <summary>
        /// Takes no parameters, so every account is requested. The list starts empty and is filled
        /// by ExtractResult.
        /// </summary>
        public GetAccountsCommand()
        {
            this.CommandText = "Get-DSGlobalAccounts";
            this.Accounts = new List<AccountDto>();
        }

        public List<AccountDto> Accounts { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            this.Accounts.AddRange(
                result.GetValues<PSObject>("Accounts").Select(Utilities.ExtractAccount));
        }
    }
}
