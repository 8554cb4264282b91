namespace Obrotro.DeliveryServices.ClusterService.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    /// <summary>
    /// This class implements interface members ICommand and IPowerShellCommand
    /// and exposes a method to execute an existing PowerShell command.
    /// The command Remove-DSClusterEnvironment is exposed as a .NET method.
    /// </summary>
    public class RemoveClusterEnvironmentCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value> The command text. </value>
        public string CommandText
        {
            get
            {
                // No parameters are added, so the script runs with its own defaults.
                return "Remove-DSClusterEnvironment";
            }
        }

        /// <summary>
        /// PowerShell command expecting no data.
        /// </summary>
        /// <param name="results"> Results obtained from the PowerShell invocation. </param>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
