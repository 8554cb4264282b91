/*
 * Names the Set-DSGlobalAccountReceiverMerchandisingServerUpdates command. It sends the account's
 * serviceRef and the server URL as MerchandisingServerUpdaterUrl, and neither value is checked
 * here.
 */
using System;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetAccountReceiverMerchandisingServerUpdaterCommand : PowerShellCommandNoResultBase
    {
        public SetAccountReceiverMerchandisingServerUpdaterCommand(String serviceRef, String serverUrl)
        {
            CommandText = "Set-DSGlobalAccountReceiverMerchandisingServerUpdates";
            Parameters.Add("ServiceRef", serviceRef);
            Parameters.Add("MerchandisingServerUpdaterUrl", serverUrl);
        }
    }
}
