/*
 * Wraps the Remove-DSStore command for one store. The constructor fixes the site id and virtual
 * path as its parameters, and SetResult ignores the command's output.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class RemoveStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveStoreCommand(IISSiteDetails storeSiteDetails)
        {            
            BuildParameters(storeSiteDetails);
        }

        private void BuildParameters(IISSiteDetails storeSiteDetails)
        {
            // The store is identified by IIS site id plus virtual path.
            Parameters.Add("SiteId", storeSiteDetails.Id);
            Parameters.Add("VirtualPath", storeSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Remove-DSStore"; }
        }
        
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
