/*
 * Pairs a certificate with a list of permission strings for it; both are stored exactly as given,
 * unchecked, and public setters can replace either afterwards.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    public class ServicesCertificate
    {
        public List<string> CertificatePermissions { get; set; }
        public X509Certificate2 Certificate { get; set; }

        public ServicesCertificate(
            List<string> certificatePermissions,
            X509Certificate2 certificate)
        {
            CertificatePermissions = certificatePermissions;
            Certificate = certificate;
        }
    }
}
