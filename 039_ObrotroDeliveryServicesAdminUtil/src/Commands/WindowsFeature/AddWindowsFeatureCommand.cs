/*
 * Sends a feature name to Add-DSWindowsFeature and passes the first result to
 * FeatureOperationResultParser.Parse, which produces Result. With no result, Result stays null.
 */
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.WindowsFeature
{
    [Localizable(false)]
    public class AddWindowsFeatureCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public AddWindowsFeatureCommand(string featureName)
        {
            Parameters.Add("featureName", featureName);
        }
        
        public string CommandText { get { return "Add-DSWindowsFeature"; } }

        /// <summary>
        /// The private setter means only SetResult assigns this value.
        /// </summary>
        public FeatureOperationResult Result { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
                return;

            Result = FeatureOperationResultParser.Parse(results[0]);
        }
    }
}
