/*
 * Wraps Install-DSFeatureClasses, passing the package array under "featurePackages".
 * ConfigurationWriterBL sends one package per command, and the cmdlet's output is never read.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class InstallFeatureClasses : PowerShellCommandBase, IPowerShellCommand
    {
        public InstallFeatureClasses(string[] featurePackages)
        {
            BuildParameters(featurePackages);
        }

        private void BuildParameters(string[] featurePackages)
        {
            this.Parameters.Add("featurePackages", featurePackages);
        }

        public string CommandText
        {
            get { return "Install-DSFeatureClasses"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            //No results to set
        }
    }
}
