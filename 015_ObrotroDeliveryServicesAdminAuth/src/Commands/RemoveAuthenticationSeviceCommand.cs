/*
 * Builds the Remove-DSAuthenticationService call for the service at one IIS site id and virtual
 * path. SetResult discards the command's output.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    /// <summary>
    /// Remove an authentication service
    /// </summary>
    [Localizable(false)]
    public class RemoveAuthenticationSeviceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveAuthenticationSeviceCommand(IISSiteDetails authLocation)
        {
            BuildParameters(authLocation);
        }

        /// <summary>
        /// authLocation must be non-null, since its Id and VirtualPath are read while the command
        /// is being constructed.
        /// </summary>
        void BuildParameters(IISSiteDetails authLocation)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
        }

        public string CommandText
        {
            get { return "Remove-DSAuthenticationService"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
