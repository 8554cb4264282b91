/*
 * Builds on PowerShellCommandWithResultBase: the constructor sets CommandText, and ExtractResult
 * reads the IsSiteConfigured member of the PSObject it is given.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class GetSiteIsConfiguredCommand : PowerShellCommandWithResultBase
    {
        public GetSiteIsConfiguredCommand()
        {
            CommandText = "Get-DSSiteIsConfigured";
        }

        public bool IsSiteConfigured { get; private set; }
 
        protected override void ExtractResult(PSObject result)
        {
            IsSiteConfigured = result.GetBoolMemberValue("IsSiteConfigured");
        }
    }
}
