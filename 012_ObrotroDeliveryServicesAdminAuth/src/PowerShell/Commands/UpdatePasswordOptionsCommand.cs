/*
 * Describes an Update-DSPasswordOptions PowerShell call that stores one IIS site's password
 * options and sends both option values as enum names. SetResult ignores the command's output, so
 * nothing is read back after the update.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdatePasswordOptionsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdatePasswordOptionsCommand(IISSiteDetails siteDetails, PasswordOptions authenticationPasswordOptions)
        {

            Parameters.Add("SiteId", siteDetails.Id);
            Parameters.Add("VirtualPath", siteDetails.VirtualPath);
            // ToString gives the enum member name, for example Always, rather than its number.
            Parameters.Add("AllowUserToChangePassword", authenticationPasswordOptions.AllowUserToChangePassword.ToString());
            // The warning setting is derived, not stored. Always makes ShowPasswordExpiryWarning
            // true, which maps to Windows, while ExpiredOnly or Never make it false, which maps to
            // Never.
            var passwordExpiryWarningOption = PasswordOptions.BoolToPasswordExpiryWarningOption(authenticationPasswordOptions.ShowPasswordExpiryWarning);
            Parameters.Add("ShowPasswordExpiryWarning", passwordExpiryWarningOption.ToString());
        }

        #region Implementation of IPowerShellCommand

        public string CommandText
        {
            get
            {
                return "Update-DSPasswordOptions";
            }
        }

        public void SetResult(Collection<PSObject> notUsed)
        {
        }
        #endregion
    }
}
