/*
 * Names the Set-DSGlobalAccountRemoteAccess command with the account's serviceRef and a
 * RemoteAccessTypeDto choice.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetAccountRemoteAccessCommand : PowerShellCommandNoResultBase
    {
        public SetAccountRemoteAccessCommand(string serviceRef, RemoteAccessTypeDto remoteAccessType)
        {
            CommandText = "Set-DSGlobalAccountRemoteAccess";
            Parameters.Add("ServiceRef", serviceRef);
            // Unlike the gateway commands' enum values, this enum is passed as the value itself
            // rather than as its ToString text.
            Parameters.Add("RemoteAccessType", remoteAccessType);
        }
    }
}
