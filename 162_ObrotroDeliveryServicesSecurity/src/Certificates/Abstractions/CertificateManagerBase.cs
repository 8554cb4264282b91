/*
 * Certificate store keyed by string that inherits all dictionary behaviour and carries the
 * cryptographic settings that go with the certificates. Keys are compared with the dictionary's
 * default case-sensitive string comparer.
 */
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Certificates.Abstractions
{
    public class CertificateManagerBase : Dictionary<string, System.Security.Cryptography.X509Certificates.X509Certificate2>, ICertificateManager
    {
        #region ICertificateManager Members

        public ICryptographicSettings CryptographicSettings { get; set; }

        #endregion
    }
}
