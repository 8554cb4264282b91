/*
 * Describes a call to the Clear-DSDefaultPnaStore cmdlet for one site: the constructor records the
 * site id under the parameter name "siteId", and SetResult ignores any output.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Commands
{
    public class ClearDefaultPnaStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public ClearDefaultPnaStoreCommand(long siteId)
        {
            Parameters.Add("siteId", siteId);
        }

        public string CommandText
        {
            get { return "Clear-DSDefaultPnaStore"; }
        }

        /// <summary>
        /// Nothing is read back, so running this command leaves no state on the object.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {

        }
    }
}
