/*
 * Wraps UnInstall-DSFeatureClasses and passes the feature type ids as one "featureTypes"
 * parameter, set in the constructor so each instance is ready to run once built. No output is read
 * back.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class UnInstallFeatureClasses: PowerShellCommandBase, IPowerShellCommand
    {
        public UnInstallFeatureClasses(System.Guid[] featureTypes)
        {
            BuildParameters(featureTypes);
        }

        private void BuildParameters(System.Guid[] featurePackages)
        {
            this.Parameters.Add("featureTypes", featurePackages);
        }

        public string CommandText
        {
            get { return "UnInstall-DSFeatureClasses"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            //No results to set
        }
    }
}
