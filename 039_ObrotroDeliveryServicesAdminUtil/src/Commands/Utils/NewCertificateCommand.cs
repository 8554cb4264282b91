/*
 * Sends a friendly name to New-DeliveryServicesCertificate and wraps the first result in a
 * Certificate. Certificate has a public setter, so callers can also assign it.
 */
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class NewCertificateCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public NewCertificateCommand(string friendlyName)
        {
            BuildParameters(friendlyName);
        }

        private void BuildParameters(string friendlyName)
        {
            Parameters.Add("FriendlyName", friendlyName);
        }


        public string CommandText { get { return "New-DeliveryServicesCertificate"; } }

        public ICertificate Certificate { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
                return;

            // This is a direct cast, not the filtered type check used by GetCertificateCommand, so
            // a first result that is not an X509Certificate2 throws InvalidCastException.
            Certificate = new Certificate((X509Certificate2) (results[0].BaseObject)); 
        }
    }
}
