/*
 * Names the Update-DSRoamingCertificate command and sends only the certificate's thumbprint as
 * Thumbprint. CommandText is a constant, and SetResult discards any results.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateRoamingCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// A null certificate throws when Thumbprint is read, before the command is built or run.
        /// </summary>
        public UpdateRoamingCertificate(ICertificate certificate)
        {
            Parameters.Add("Thumbprint", certificate.Thumbprint);
        }
        #region IPowerShellCommand implementation
        public string CommandText
        {
            get { return("Update-DSRoamingCertificate"); }
        }

        public void SetResult(Collection<PSObject> results)
        {
            
        }
        #endregion
    }
}
