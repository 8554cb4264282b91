using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    /// <summary>
    /// Replaces the whole set of accounts with the given ones.
    /// </summary>
    [Localizable(false)]
    public class SetAccountsCommand : PowerShellCommandNoResultBase
    {
        public SetAccountsCommand(List<AccountDto> accounts)
        {
            CommandText = "Set-DSGlobalAccounts";
            Parameters.Add("Accounts", accounts);
        }
    }
}
