namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using System.ComponentModel;

    /// <summary>
    /// Represents the class to set Admin Console's IsEnabled property.
    /// </summary>
    [Localizable(false)]
    public class SetAdminConsoleIsEnabledCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// The value is fixed at construction; the parameter name must match the script's
        /// parameter.
        /// </summary>
        public SetAdminConsoleIsEnabledCommand(bool isEnabled)
        {
            BuildParameters(isEnabled);
        }
        /// <summary>
        /// Adds the parameters.
        /// </summary>
        /// <param name="isEnabled">The flag to indicate whether the admin console is enabled.</param>
        private void BuildParameters(bool isEnabled)
        {
            // Passed as a bool, not a string, so the script receives a real boolean value.
            this.Parameters.Add("isEnabled", isEnabled);
        }

        /// <summary>
        /// Gets the PowerShell command name.
        /// </summary>
        public string CommandText
        {
            get { return "Set-DSAdminConsoleIsEnabled"; }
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
