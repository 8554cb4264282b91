/*
 * Reads whether the admin console is enabled from the AdminConsoleIsEnabled member of the first
 * object that Get-DSAdminConsoleIsEnabled returns. That member is parsed as a Boolean and stored
 * in AdminConsoleIsEnabled once SetResult runs.
 */
namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using System.ComponentModel;

    /// <summary>
    /// Represents the class to get Admin Console's IsEnabled property.
    /// </summary>
    [Localizable(false)]
    public class GetAdminConsoleIsEnabledCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Stays false until SetResult finds a result, because an empty result set returns early
        /// and leaves it untouched.
        /// </summary>
        public bool AdminConsoleIsEnabled { get; private set; }

        /// <summary>
        /// Gets the PowerShell command name.
        /// </summary>
        public string CommandText
        {
            get
            {
                return "Get-DSAdminConsoleIsEnabled";
            }
        }

        /// <summary>
        /// Sets the results.
        /// </summary>
        /// <param name="results">The results.</param>
        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }
            
            // Defaults to true, so a missing, empty or unparsable member reads as enabled. For
            // example, "yes" fails bool.TryParse and yields true.
            bool isEnabled = true;
            string value = PowerShellObjectUtils.GetStringMemberValue(results[0], "AdminConsoleIsEnabled");

            bool result;
            if (!string.IsNullOrEmpty(value) && bool.TryParse(value, out result))
            {
                isEnabled = result;
            }
            
            this.AdminConsoleIsEnabled = isEnabled;
        }
    }
}
