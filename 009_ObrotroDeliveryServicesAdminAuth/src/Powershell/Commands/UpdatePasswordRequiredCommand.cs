/*
 * Wraps the Update-DSGallaVikPasswordRequired cmdlet, sending the site ID, virtual path and new
 * flag as parameters. The command yields no value, so SetResult ignores its output.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands
{
    [Localizable(false)]
    public class UpdatePasswordRequiredCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// The parameter names must match those of the Update-DSGallaVikPasswordRequired cmdlet.
        /// </summary>
        public UpdatePasswordRequiredCommand(IISSiteDetails siteDetails, bool passwordRequired)
        {
            // A null siteDetails throws NullReferenceException here, because its members are read
            // directly.
            Parameters.Add("SiteId", siteDetails.Id);
            Parameters.Add("VirtualPath",siteDetails.VirtualPath);
            // The flag is always added, so a false value is sent explicitly rather than left out.
            Parameters.Add("PasswordRequired",passwordRequired);
        }

        public string CommandText
        {
            get { return "Update-DSGallaVikPasswordRequired"; }
        }

        /// <summary>
        /// The output is discarded, and no result is kept on the command.
        /// </summary>
        public void SetResult(Collection<PSObject> notUsed)
        {
            return;
        }
    }
}
