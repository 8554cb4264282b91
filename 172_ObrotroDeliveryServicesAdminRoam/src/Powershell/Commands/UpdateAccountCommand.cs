using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    /// <summary>
    /// Writes the account's overridable properties over those of the account with the same id.
    /// </summary>
    [Localizable(false)]
    public class UpdateAccountCommand : PowerShellCommandNoResultBase
    {
        public UpdateAccountCommand(AccountDto account)
        {
            CommandText = "Update-DSGlobalAccount";
            Parameters.Add("Account", account);
        }
    }
}
