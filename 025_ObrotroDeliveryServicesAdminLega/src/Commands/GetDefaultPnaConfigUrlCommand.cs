/*
 * Describes a call to the Get-DSDefaultPnaConfigUrl cmdlet for one site and reads its answer back:
 * after the runner passes the cmdlet output to SetResult, DefaultPnaConfigUrl holds the
 * "PnaConfigUrl" member of the first returned object, or null.
 */
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Commands
{
    public class GetDefaultPnaConfigUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetDefaultPnaConfigUrlCommand(long siteId)
        {
            Parameters.Add("siteId", siteId);
        }

        public string CommandText
        {
            get { return "Get-DSDefaultPnaConfigUrl"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // Reset first so a reused command never reports a URL from an earlier run.
            this.DefaultPnaConfigUrl = null;

            // No output means no default store is reported, and the property stays null.
            if (!results.HasResult())
            {
                return;
            }

            // Only the first object is read; any further objects are ignored.
            this.DefaultPnaConfigUrl = results[0].GetStringMemberValue("PnaConfigUrl");
        }

        /// <summary>
        /// Null until SetResult runs, and null again after a run with no output.
        /// </summary>
        public string DefaultPnaConfigUrl
        {
            get;
            private set;
        }
    }
}
