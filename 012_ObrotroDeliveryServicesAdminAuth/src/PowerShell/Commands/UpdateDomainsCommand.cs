/*
 * Describes an Update-DSDomains PowerShell call that writes the allowed domains and the default
 * domain for one IIS site, identified by its ID and virtual path. The domain list is passed as an
 * array, and SetResult ignores whatever the command returns.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateDomainsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateDomainsCommand(IISSiteDetails iisSiteDetails, List<string> domains, string defaultDomain)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            // ToArray copies the list at construction, so later changes to the caller's list do
            // not reach the parameter.
            Parameters.Add("Domains", domains.ToArray());
            Parameters.Add("DefaultDomain", defaultDomain);
        }

        #region Implementation of IPowerShellCommand

        public string CommandText
        {
            get
            {
                return "Update-DSDomains";
            }
        }

        public void SetResult(Collection<PSObject> notUsed)
        {
        }
        #endregion
    }
}
