/*
 * Runs Get-DSUserMappings for one IIS site and virtual path and reduces its output to a single
 * flag. The constructor loads the base class's Parameters with both values, and SetResult then
 * reads the first returned object and sets HasUserMappings only when that object wraps a list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands
{
    [Localizable(false)]
    public class GetUserMappingsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Stays false until SetResult reaches a list, because each early return in SetResult
        /// leaves it unchanged.
        /// </summary>
        public bool HasUserMappings { get; private set; }
        
        public GetUserMappingsCommand(long iisSiteId, string virtualPath)
        {
            Parameters.Add("SiteId", iisSiteId);
            Parameters.Add("VirtualPath", virtualPath);
        }

        public string CommandText
        {
            get { return "Get-DSUserMappings"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            var psOutput = results[0].BaseObject;

            if (psOutput == null)
            {
                Logger.TraceError("GetUserMappingsCommand.SetResults: results[0].BaseObject is null.");
                return;
            }

            var output = psOutput as IList;

            if (output == null)
            {
                Logger.TraceError("GetUserMappingsCommand.SetResults: Failed to cast result object to IList.");
                return;
            }

            // Only the first result's list counts: a list of three items gives true, and an empty
            // list gives false.
            HasUserMappings = output.Count > 0;
        }
    }
}
