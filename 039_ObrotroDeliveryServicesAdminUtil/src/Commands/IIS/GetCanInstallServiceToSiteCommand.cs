/*
 * Wraps the Get-DSCanInstallServiceToSite cmdlet. The constructor copies a site's Id and
 * VirtualPath into Parameters. After the run, SetResult turns the first result into CanInstall.
 * When HasResult reports no results, CanInstall keeps its current value, which is false on a new
 * instance.
 */
using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.IIS
{
    [Localizable(false)]
    public class GetCanInstallServiceToSiteCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetCanInstallServiceToSiteCommand(IISSiteDetails siteDetails)
        {
            BuildParameters(siteDetails);
        }

        private void BuildParameters(IISSiteDetails siteDetails)
        {
            Parameters.Add("SiteId", siteDetails.Id);
            Parameters.Add("VirtualPath", siteDetails.VirtualPath);
        }


        public string CommandText { get { return "Get-DSCanInstallServiceToSite"; } }

        public bool CanInstall { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
                return;
           
            // Only the first result counts. Convert.ToBoolean accepts a bool or the text
            // "True"/"False" in any case, and a null BaseObject gives false. Any other string
            // throws a FormatException.
            CanInstall = Convert.ToBoolean(results[0].BaseObject);
        }
    }
}
