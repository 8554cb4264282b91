/*
 * Reads whether this is a RalveVan side-by-side deployment from the IsRalveVanSideBySideDeployment
 * member of the first object that Get-DSIsRalveVanSideBySideDeployment returns. That member is
 * parsed as a Boolean and stored in IsRalveVanSideBySideDeployment once SetResult runs.
 */
namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using System.ComponentModel;

    /// <summary>
    /// Represents the class to get whether it is RalveVan side-by-side deployment.
    /// </summary>
    [Localizable(false)]
    public class GetIsRalveVanSideBySideDeploymentCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Remains false when SetResult receives no result.
        /// </summary>
        public bool IsRalveVanSideBySideDeployment { get; private set; }

        /// <summary>
        /// Gets the PowerShell command name.
        /// </summary>
        public string CommandText
        {
            get
            {
                return "Get-DSIsRalveVanSideBySideDeployment";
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

            // Defaults to false, unlike the admin console flag, so a missing, empty or unparsable
            // member reads as not side-by-side. bool.TryParse accepts "True" or " false "
            // regardless of case and surrounding whitespace, but "1" fails and gives false.
            bool isRalveVanSideBySideDeployment = false;
            string value = PowerShellObjectUtils.GetStringMemberValue(results[0], "IsRalveVanSideBySideDeployment");

            bool result;
            if (!string.IsNullOrEmpty(value) && bool.TryParse(value, out result))
            {
                isRalveVanSideBySideDeployment = result;
            }

            this.IsRalveVanSideBySideDeployment = isRalveVanSideBySideDeployment;
        }
    }
}
