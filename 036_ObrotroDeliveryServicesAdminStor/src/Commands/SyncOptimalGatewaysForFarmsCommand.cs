/*
 * Wraps Sync-DSOptimalGatewaysForFarms for one site and resources path. The constructor passes the
 * farm names to keep as a parameter, and SetResult ignores the command's output.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class SyncOptimalGatewaysForFarmsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SyncOptimalGatewaysForFarmsCommand(long iisSiteId, string virtualPath, IEnumerable<string> farmsToKeep)
        {
            Parameters.Add("SiteId", iisSiteId);
            Parameters.Add("ResourcesVirtualPath", virtualPath);
            // The enumerable is added as given, not copied, so it is read whenever the runner
            // consumes the parameters.
            Parameters.Add("FarmsToKeep", farmsToKeep);
        }

        public string CommandText
        {
            get { return "Sync-DSOptimalGatewaysForFarms"; }
        }
                
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
