/*
 * Names the Set-DSGlobalAccountNoReceiverUpdates command for the account given by serviceRef,
 * which is its only parameter.
 */
using System;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetAccountNoReceiverUpdatesCommand : PowerShellCommandNoResultBase
    {
        public SetAccountNoReceiverUpdatesCommand(String serviceRef)
        {
            CommandText = "Set-DSGlobalAccountNoReceiverUpdates";
            Parameters.Add("ServiceRef", serviceRef);
        }
    }
}
