using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    /// <summary>
    /// Represents a remove host base url command (Remove-DSHostBaseUrl).
    /// </summary>
    [Localizable(false)]
    public class RemoveHostBaseUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Gets the command text <see cref="IPowerShellCommand"/>.
        /// </summary>
        public string CommandText
        {
            get { return "Remove-DSHostBaseUrl"; }
        }

        /// <summary>
        /// Sets the result from the remove hosut base URL command <see cref="IPowerShellCommand"/>
        /// This method does not do anything.
        /// </summary>
        /// <param name="results"><see cref="Collection{PSObject}"/> containing the set results.</param>
        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
        }
    }
}
