/*
 * Base for commands that read a single object from the output: SetResult skips output that is
 * null, empty or starts with null, and otherwise passes on the first object.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;


namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    public abstract class PowerShellCommandWithResultBase : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Use only the first returned object.
            ExtractResult(results[0]);
        }

        /// <summary>
        /// Later objects in the output are never seen here.
        /// </summary>
        protected abstract void ExtractResult(PSObject result);
    }
}
