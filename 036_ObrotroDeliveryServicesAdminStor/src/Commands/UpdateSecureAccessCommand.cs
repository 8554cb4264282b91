/*
 * Wraps Update-DSSecureAccess for one store service. The constructor turns SecureAccessOptions
 * into the enabled flag, address, port and STA URLs, and SetResult ignores the command's output.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateSecureAccessCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateSecureAccessCommand(IISSiteDetails iisSiteDetails, SecureAccessOptions secureAccessOptions)
        {            
            BuildParameters(iisSiteDetails, secureAccessOptions);
        }

        private void BuildParameters(IISSiteDetails storeSiteDetails, SecureAccessOptions secureAccessOptions)
        {
            Parameters.Add("StoreServiceSiteId", storeSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", storeSiteDetails.VirtualPath);

            // These mirror the members GetStoreServicesSummary reads into SecureAccessOptions, so
            // a summary's options can be sent back as they are.
            Parameters.Add("SecureAccessEnabled", secureAccessOptions.EnableSecureGateway);
            Parameters.Add("SecureAccessAddress", secureAccessOptions.Address);
            Parameters.Add("SecureAccessPort", secureAccessOptions.Port);
            // The STA URLs are copied into an array when the command is built, so later changes to
            // the options object do not change this parameter.
            Parameters.Add("SecureAccessSTAUrls", secureAccessOptions.STAUrls.ToArray());
        }

        public string CommandText
        {
            get { return "Update-DSSecureAccess"; }
        }
        
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
