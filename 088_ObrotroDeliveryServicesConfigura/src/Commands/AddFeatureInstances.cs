/*
 * Wraps the Add-DSFeatureInstances cmdlet as a runnable command. The constructor stores the
 * creation data under the "instances" parameter, and the cmdlet's output is discarded because
 * SetResult does nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class AddFeatureInstances : PowerShellCommandBase, IPowerShellCommand
    {
        public AddFeatureInstances(List<AddFeatureInstanceCmdData> instancesCreationData)
        {
            BuildParameters(instancesCreationData);
        }

        public string CommandText
        {
            get { return "Add-DSFeatureInstances"; }
        }

        public System.Guid Id { get; private set; }

        /// <summary>
        /// The whole list goes in as one parameter value; ConfigurationWriterBL passes a
        /// single-entry list on each call.
        /// </summary>
        private void BuildParameters(List<AddFeatureInstanceCmdData> instancesCreationData)
        {
            this.Parameters.Add("instances", instancesCreationData);
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
