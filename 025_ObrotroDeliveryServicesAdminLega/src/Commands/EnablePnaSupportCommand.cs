/*
 * Describes a call to the Enable-DSPnaSupport cmdlet: the constructor records the store's site id
 * and virtual path plus the password-change flag as named parameters, and SetResult ignores the
 * output.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Commands
{
    public class EnablePnaSupportCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public EnablePnaSupportCommand(IISSiteDetails storeSiteDetails, bool allowUserPasswordChange)
        {
            Parameters.Add("siteId", storeSiteDetails.Id);
            Parameters.Add("virtualPath", storeSiteDetails.VirtualPath);
            // The flag goes in as a bool value, under the same name as the constructor argument,
            // next to the store's location.
            Parameters.Add("allowUserPasswordChange", allowUserPasswordChange);
        }

        public string CommandText
        {
            get { return "Enable-DSPnaSupport"; }
        }

        /// <summary>
        /// Enabling returns nothing to the caller, so results are not inspected.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {

        }
    }
}
