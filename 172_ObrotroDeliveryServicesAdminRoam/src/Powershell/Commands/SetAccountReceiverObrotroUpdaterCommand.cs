/*
 * Names the Set-DSGlobalAccountReceiverObrotroUpdates command with the account's serviceRef and
 * its plugin IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetAccountReceiverObrotroUpdaterCommand : PowerShellCommandNoResultBase
    {
        public SetAccountReceiverObrotroUpdaterCommand(string serviceRef, IEnumerable<Guid> pluginIds)
        {
            CommandText = "Set-DSGlobalAccountReceiverObrotroUpdates";
            Parameters.Add("ServiceRef", serviceRef);
            // The GUIDs are turned into strings in the default hyphenated form and copied into a
            // new list at construction. An empty sequence sends an empty list, and a null one
            // throws.
            Parameters.Add("Plugins", pluginIds.Select(id =>id.ToString()).ToList());
        }
    }
}
