namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using System.ComponentModel;

    /// <summary>
    /// Represents the class to set Admin Console's operation mode.
    /// </summary>
    [Localizable(false)]
    public class SetAdminConsoleOperationModeCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetAdminConsoleOperationModeCommand(OperationMode mode)
        {
            BuildParameters(mode);
        }
        /// <summary>
        /// Adds the parameters.
        /// </summary>
        /// <param name="mode">The operation mode.</param>
        private void BuildParameters(OperationMode mode)
        {
            // Sent as the enum name, which is the form the getter parses back with Enum.Parse.
            this.Parameters.Add("mode", mode.ToString());
        }

        /// <summary>
        /// Gets the PowerShell command name.
        /// </summary>
        public string CommandText
        {
            get { return "Set-DSAdminConsoleOperationMode"; }
        }

        /// <summary>
        /// Sets the results.
        /// </summary>
        /// <param name="results">The results.</param>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
