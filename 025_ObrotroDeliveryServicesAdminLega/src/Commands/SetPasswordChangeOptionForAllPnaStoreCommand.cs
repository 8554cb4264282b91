/*
 * Describes a call to the Set-DSPasswordChangeOptionForAllPnaStore cmdlet: the constructor records
 * the one flag as a named parameter, and SetResult ignores whatever the cmdlet returns.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Commands
{
    public class SetPasswordChangeOptionForAllPnaStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetPasswordChangeOptionForAllPnaStoreCommand(bool allowUserPasswordChange)
        {
            // No site is passed, since the one flag is meant to apply to every PNA store.
            Parameters.Add("allowUserPasswordChange", allowUserPasswordChange);
        }

        public string CommandText
        {
            get { return "Set-DSPasswordChangeOptionForAllPnaStore"; }
        }

        public void SetResult(Collection<PSObject> results)
        {

        }
    }
}
