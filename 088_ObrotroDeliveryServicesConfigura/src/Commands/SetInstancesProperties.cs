/*
 * Wraps Set-DSFeatureInstanceProperties. The constructor stores the list of instance id and data
 * pairs under "instances", and the cmdlet's output is ignored.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands
{
    public class SetInstancesProperties : PowerShellCommandBase, IPowerShellCommand
    {
        public SetInstancesProperties(List<SetFeatureInstancePropertiesCmdData> instancesData)
        {
            // Both a single-entry list, used after adding an instance, and a batch list, used when
            // updating data, come through here.
            this.Parameters.Add("instances", instancesData);
        }

        public string CommandText
        {
            get { return "Set-DSFeatureInstanceProperties"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            //No results to set
        }
    }
}
