/*
 * Base for commands that consume the whole output collection; it is handed to the subclass unless
 * it is null, empty or starts with null.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;


namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
{
    public abstract class PowerShellCommandWithResultsBase : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            ExtractResults(results);
        }

        /// <summary>
        /// Receives the same collection, in which later entries may still be null because only the
        /// first entry is checked.
        /// </summary>
        protected abstract void ExtractResults(Collection<PSObject> result);
    }
}
