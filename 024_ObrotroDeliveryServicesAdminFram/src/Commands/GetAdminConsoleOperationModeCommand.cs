/*
 * Reads the admin console's operation mode from the AdminConsoleOperationMode member of the first
 * object that Get-DSAdminConsoleOperationMode returns. That string is mapped onto the
 * OperationMode enum and stored in AdminConsoleOperationMode once SetResult runs.
 */
namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    using System;
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using System.ComponentModel;

    /// <summary>
    /// Represents the class to get Admin Console's operation mode.
    /// </summary>
    [Localizable(false)]
    public class GetAdminConsoleOperationModeCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Keeps its default enum value when SetResult sees no result.
        /// </summary>
        public OperationMode AdminConsoleOperationMode { get; private set; }

        /// <summary>
        /// Gets the PowerShell command name.
        /// </summary>
        public string CommandText
        { 
            get 
            {
                return "Get-DSAdminConsoleOperationMode"; 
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

            string value = PowerShellObjectUtils.GetStringMemberValue(results[0], "AdminConsoleOperationMode");
            // A missing or empty member is reported as Unknown rather than treated as an error.
            if (string.IsNullOrEmpty(value))
            {
                this.AdminConsoleOperationMode = OperationMode.Unknown;
                return;
            }

            // Enum.IsDefined compares the string case-sensitively against the declared member
            // names, so text that differs only in case is rejected here and throws below.
            if (Enum.IsDefined(typeof(OperationMode), value))
            {
                this.AdminConsoleOperationMode = (OperationMode)Enum.Parse(typeof(OperationMode), value);
            }
            else
            {
                throw new ArgumentOutOfRangeException("AdminConsoleOperationMode");
            }
        }
    }
}
