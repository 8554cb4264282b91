/*
 * Runs Get-DSGlobalAccount for a single account id and keeps the account read from its result.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class GetAccountCommand : PowerShellCommandWithResultBase
    {
        /// <summary>
        /// Account stays null when no account has the id.
        /// </summary>
        public GetAccountCommand(string accountId)
        {
            this.CommandText = "Get-DSGlobalAccount";
            this.Parameters.Add("AccountId", accountId);
        }

        public AccountDto Account { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            // The conversion from PSObject to DTO is shared with GetAccountsCommand, which applies
            // Utilities.ExtractAccount to every item of its Accounts value.
            this.Account = Utilities.ExtractAccount(result);
        }
    }
}
