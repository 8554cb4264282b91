/*
 * Runs Get-DSCertificatesFromDSStore with no parameters and exposes each returned
 * X509Certificate2, wrapped in a Certificate, as a read-only collection of ICertificate.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class GetCertificatesCommand : PowerShellCommandBase, IPowerShellCommand
    {

        public string CommandText { get { return "Get-DSCertificatesFromDSStore"; } }

        public ReadOnlyCollection<ICertificate> Certificates { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            // When nothing is returned, Certificates is not assigned and stays null on a new
            // instance.
            if (!results.HasResult())
                return;
            
            // Non-certificate results are filtered out. The ReadOnlyCollection wrapper stops
            // callers from adding or removing entries.
            Certificates = new ReadOnlyCollection<ICertificate>(results.Where(x509CertificateWrapper => x509CertificateWrapper.BaseObject is X509Certificate2)
                                .Select(x509CertificateWrapper => new Certificate((X509Certificate2) (x509CertificateWrapper.BaseObject))).Cast<ICertificate>().ToList());
        }
        
    }
}
