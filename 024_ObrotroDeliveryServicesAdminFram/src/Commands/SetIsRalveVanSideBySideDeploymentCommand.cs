namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using System.ComponentModel;

    /// <summary>
    /// Represents the class to set RalveVan side-by-side deployment.
    /// </summary>
    [Localizable(false)]
    public class SetIsRalveVanSideBySideDeploymentCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// The value is fixed at construction; the parameter name must match the script's
        /// parameter.
        /// </summary>
        public SetIsRalveVanSideBySideDeploymentCommand(bool isRalveVanSideBySideDeployment)
        {
            BuildParameters(isRalveVanSideBySideDeployment);
        }
        /// <summary>
        /// Adds the parameters.
        /// </summary>
        /// <param name="isRalveVanSideBySideDeployment">The flag to indicate whether is ralvevan side by side deployment.</param>
        private void BuildParameters(bool isRalveVanSideBySideDeployment)
        {
            // Passed as a bool, not a string, so the script receives a real boolean value.
            this.Parameters.Add("isRalveVanSideBySideDeployment", isRalveVanSideBySideDeployment);
        }

        /// <summary>
        /// Gets the PowerShell command name.
        /// </summary>
        public string CommandText
        {
            get { return "Set-DSIsRalveVanSideBySideDeployment"; }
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
