using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.WindowsFeature
{
    /// <summary>
    /// Represents a command to get whether a windows feature is installed or not.
    /// </summary>
    [Localizable(false)]
    public class GetWindowsFeatureInstalledCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Constructors

        /// <summary>
        /// Constructor for GetWindowsFeatureInstalledCommand.
        /// </summary>
        /// <param name="featureName">The name of the windows feature to check.</param>
        public GetWindowsFeatureInstalledCommand(string featureName)
        {
            Parameters.Add("featureName", featureName);
        }
 
        #endregion

        #region IPowerShellCommand Members

        /// <summary>
        /// Gets the command text <see cref="IPowerShellCommand"/>.
        /// </summary>
        public string CommandText
        {
            get { return "Get-DSIsWindowsFeatureInstalled"; }
        }

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Gets a value indicating whether the windows feature is installed.
        /// </summary>
        public bool IsInstalled { get; private set; }

        #endregion
        
        #region Methods

        /// <summary>
        /// Sets the result from the get-winFeatureInstalled command <see cref="IPowerShellCommand"/>
        /// This method expects a single output.
        /// </summary>
        /// <param name="results">The resulting check windows feature install state.</param>
        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            if (results.HasResult() == false)
            {
                return;
            }

            IsInstalled = Convert.ToBoolean(results[0].BaseObject);
        }

        #endregion
    }
}
