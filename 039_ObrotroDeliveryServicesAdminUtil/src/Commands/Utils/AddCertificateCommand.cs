/*
 * Sends a certificate's RawCertificate as the "certificate" parameter to
 * Add-DSCertificateToDSStore. SetResult calls HasResult and discards its answer, so the command
 * exposes no result after the run.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class AddCertificateCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public AddCertificateCommand(ICertificate certificate)
        {
            BuildParameters(certificate);
        }

        private void BuildParameters(ICertificate certificate)
        {
            Parameters.Add("certificate", certificate.RawCertificate);
        }


        public string CommandText { get { return "Add-DSCertificateToDSStore"; } }

        public void SetResult(Collection<PSObject> results)
        {
            // The returned value is not used and no property is set.
            results.HasResult();
        }
    }
}
