/*
 * Passes a thumbprint to Get-DSCertificateFromDSStore and wraps each returned X509Certificate2 in
 * a Certificate, which is then exposed through the ICertificate list Certificates.
 */
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Commands.Utils
{
    [Localizable(false)]
    public class GetCertificateCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetCertificateCommand(string thumbprint)
        {
            BuildParameters(thumbprint);
        }

        private void BuildParameters(string thumbprint)
        {
            Parameters.Add("thumbprint", thumbprint);
        }


        public string CommandText { get { return "Get-DSCertificateFromDSStore"; } }

        public List<ICertificate> Certificates { get; protected set; }

        public void SetResult(Collection<PSObject> results)
        {
            // With no results, Certificates is not assigned, so on a new instance it stays null
            // rather than empty.
            if (!results.HasResult())
                return;
            
            // Results whose BaseObject is not an X509Certificate2 are skipped. For example, three
            // results where one is a string give two certificates.
            Certificates = new List<ICertificate>(results.Where(x509CertificateWrapper => x509CertificateWrapper.BaseObject is X509Certificate2)
                                .Select(x509CertificateWrapper => new Certificate((X509Certificate2) (x509CertificateWrapper.BaseObject))).Cast<ICertificate>().ToList());
        }
    }
}
