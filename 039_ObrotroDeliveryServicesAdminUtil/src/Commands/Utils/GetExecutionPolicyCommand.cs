/*
 * Runs the standard Get-ExecutionPolicy cmdlet and stores the first result as text, such as
 * "RemoteSigned". With no result, ExecutionPolicy stays null.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class GetExecutionPolicyCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText { get { return "Get-ExecutionPolicy"; } }

        public string ExecutionPolicy { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
                return;

            // The cmdlet returns an ExecutionPolicy enum value, and ToString gives its name.
            ExecutionPolicy = results[0].BaseObject.ToString();
        }
        
    }
}
