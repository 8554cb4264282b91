using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.WindowsFeature
{
    /// <summary>
    /// Represents a command to remove a windows feature.
    /// </summary>
    [Localizable(false)]
    public class RemoveWindowsFeatureCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Constructors

        /// <summary>
        /// Constructor for RemoveWindowsFeatureCommand.
        /// </summary>
        /// <param name="featureName">The name of the windows feature to remove.</param>
        public RemoveWindowsFeatureCommand(string featureName)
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
            get { return "Remove-DSWindowsFeature"; }
        }

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Gets the feature removal result.
        /// </summary>
        public FeatureOperationResult Result { get; private set; }

        #endregion
        
        #region Methods
        
        /// <summary>
        /// Sets the result from the remove windows feature command <see cref="IPowerShellCommand"/>
        /// This method expects a single output.
        /// </summary>
        /// <param name="results">The feature removal result <see cref="FeatureOperationResult"/>.</param>
        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            // With no output, Result keeps its earlier value, null for a new command, so callers
            // must handle null.
            if (results.HasResult() == false)
            {
                return;
            }

            // Only the first output object is parsed and any others are ignored. Parse also
            // returns null when the object is null or its Success or Restart member cannot be
            // read, so a null Result can mean empty output or output that could not be parsed.
            Result = FeatureOperationResultParser.Parse(results[0]);
        }

        #endregion
    }
}
