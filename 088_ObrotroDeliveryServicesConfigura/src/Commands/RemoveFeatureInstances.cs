/*
 * Wraps Remove-DSFeatureInstances and sends the given instance ids as the "featureInstances"
 * parameter; nothing is read back, since SetResult is empty.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class RemoveFeatureInstances : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveFeatureInstances(System.Guid[] instances)
        {
            BuildParameters(instances);
        }

        private void BuildParameters(System.Guid[] instances)
        {
            // ConfigurationWriterBL passes its whole Guid array here, so all instances go in one
            // command rather than one command per id.
            this.Parameters.Add("featureInstances", instances);
        }

        public string CommandText
        {
            get { return "Remove-DSFeatureInstances"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            //No results to set
        }
    }
}
