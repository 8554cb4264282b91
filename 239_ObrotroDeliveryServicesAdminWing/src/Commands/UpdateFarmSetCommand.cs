/*
 * Describes a call to Update-DSFarmSet for one IIS site and virtual path, passing a Farmset object
 * alongside them as named parameters through the base class's Parameters collection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateFarmSetCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateFarmSetCommand(long iisSiteId, string virtualPath,Farmset farmset )
        {
            Parameters.Add("IISSiteId", iisSiteId);
            Parameters.Add("VirtualPath", virtualPath);
            Parameters.Add("Farmset",farmset);
        }

        public string CommandText
        {
            get { return "Update-DSFarmSet"; }
        }

        /// <summary>
        /// Does nothing, so the command's output is discarded and this object exposes no result.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
