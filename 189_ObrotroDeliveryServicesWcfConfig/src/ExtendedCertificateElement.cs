using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Configuration;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// A certificate element that also gives the certificate its thumbprint names, from the
    /// delivery services certificate store; null when the element names none (the default
    /// thumbprint "0") or the store does not hold it.
    /// </summary>
    public class ExtendedCertificateElement : CertificateElement
    {
        private const string NoThumbprint = "0";

        public X509Certificate2 Certificate
        {
            get
            {
                if (string.IsNullOrEmpty(Thumbprint) || Thumbprint == NoThumbprint)
                {
                    return null;
                }
                return new CertificateStoreBase().GetCertificate(Thumbprint).FirstOrDefault();
            }
        }
    }
}
