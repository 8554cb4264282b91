using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    /// <summary>
    /// Represents a Remove-DSCertificateFromDSStore command.
    /// </summary>
    [Localizable(false)]
    public class RemoveCertificateCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Cotr. 
        /// </summary>
        /// <param name="certificate">The <see cref="ICertificate">certificate</see> containing the raw certificate to be passed to the remove DS store command.</param>
        public RemoveCertificateCommand(ICertificate certificate)
        {
            BuildParameters(certificate);
        }

        private void BuildParameters(ICertificate certificate)
        {
            Parameters.Add("certificate", certificate.RawCertificate);
        }

        /// <summary>
        /// Gets the command text <see cref="IPowerShellCommand"/>.
        /// </summary>
        public string CommandText
        {
            get { return "Remove-DSCertificateFromDSStore"; }
        }

        /// <summary>
        /// Sets the result from the remove certificate command <see cref="IPowerShellCommand"/>.
        /// This method does not do anything.
        /// </summary>
        /// <param name="results">A result collection containing success values.</param>
        public void SetResult(Collection<System.Management.Automation.PSObject> results)
        {
            PowerShellObjectUtils.HasResult(results);
        }
    }
}
