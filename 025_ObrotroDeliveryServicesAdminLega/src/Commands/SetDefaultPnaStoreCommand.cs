/*
 * Describes a call to the Set-DSDefaultPnaStore cmdlet: the constructor records the site id and
 * the PNA config URL as named parameters, and SetResult ignores any output.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Commands
{
    public class SetDefaultPnaStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetDefaultPnaStoreCommand(long siteId, string pnaConfigUrl)
        {
            Parameters.Add("siteId", siteId);
            // The URL is added as given, with no check here for null or empty values.
            Parameters.Add("pnaConfigUrl", pnaConfigUrl);
        }

        public string CommandText
        {
            get { return "Set-DSDefaultPnaStore"; }
        }

        public void SetResult(Collection<PSObject> results)
        {

        }
    }
}
