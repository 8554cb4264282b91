/*
 * Describes a call to the Disable-DSPnaSupport cmdlet for one store: the constructor copies the
 * site's id and virtual path into the named parameters, and SetResult discards whatever the cmdlet
 * returns.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Commands
{
    public class DisablePnaSupportCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public DisablePnaSupportCommand(IISSiteDetails storeSiteDetails)
        {
            // storeSiteDetails must be non-null; its values are read once here, so later changes
            // to that object do not reach this command.
            Parameters.Add("siteId", storeSiteDetails.Id);
            Parameters.Add("virtualPath", storeSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Disable-DSPnaSupport"; }
        }

        public void SetResult(Collection<PSObject> results)
        {

        }
    }
}
