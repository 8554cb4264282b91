/*
 * Finds which authentication service a store uses by running Get-DSStoreAuthenticationService for
 * the store's IIS site. It then exposes the Instance member of the first result as
 * AuthenticationInstance.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetStoreAuthenticationService : PowerShellCommandBase, IPowerShellCommand
    {
        public GetStoreAuthenticationService(IISSiteDetails iisSiteDetails)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get
            {
                return "Get-DSStoreAuthenticationService";
            }
        }

        public WebApplicationInstance AuthenticationInstance { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            // When there is no result, AuthenticationInstance keeps its earlier value, which is
            // null unless it was set before. Only results[0] is read, and any further objects are
            // ignored.
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }
            
            var resultObject = results[0];
            AuthenticationInstance = PowerShellObjectUtils.GetMemberValue<WebApplicationInstance>(resultObject, "Instance");
        }
    }
}
