using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    /// <summary>
    /// Represents a Set-DSPluginEnabledStatus command <see cref="IPowerShellCommand"/>.
    /// </summary>
    [Localizable(false)]
    public class SetPluginEnabledStatusCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public SetPluginEnabledStatusCommand(string pluginName, bool isEnabled)
        {
            // No check is made here; UtilitiesBL rejects a null or empty plugin name before it
            // creates this command.
            BuildParameters(pluginName, isEnabled);
        }

        /// <summary>
        /// Gets the command text <see cref="IPowerShellCommand"/>.
        /// </summary>
        public string CommandText
        {
            get { return "Set-DSPluginEnabledStatus"; }
        }

        /// <summary>
        /// Sets the result from the set plugin enabled status command <see cref="IPowerShellCommand"/>.
        /// This method doesn't do anything.
        /// </summary>
        /// <param name="results"><see cref="Collection{PSObject}"/> containing the set results.</param>
        public void SetResult(Collection<PSObject> results)
        {
        }

        /// <summary>
        /// The parameter names must match the names the script command declares; renaming either
        /// key stops the value from binding to that parameter.
        /// </summary>
        private void BuildParameters(string pluginName, bool isEnabled)
        {
            Parameters.Add("pluginName", pluginName);
            // The flag is passed as a bool, not a string, so the script receives a true or false
            // value.
            Parameters.Add("isEnabled", isEnabled);
        }
    }
}
