/*
 * Runs any cmdlet whose name is given at construction, adds no parameters here, and ignores its
 * output. The name is fixed once set, since CommandText has no setter.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class DynamicCommand : PowerShellCommandBase, IPowerShellCommand
    {
        private string commandText;
        public DynamicCommand(string command)
        {
            commandText = command;
        }

        public string CommandText
        {
            get { return commandText; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
