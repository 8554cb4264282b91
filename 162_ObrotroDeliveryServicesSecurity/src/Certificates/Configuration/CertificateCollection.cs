using System.Configuration;

using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Security.Certificates.Configuration
{
    /// <summary>
    /// Provides thread safe access to named certificates in the Certificate Manager configuration element.
    /// </summary>
    [ConfigurationCollection(typeof(CertificateElement))]
    public sealed class CertificateCollection : ConfigurationElementCollection<string, CertificateElement>
    {
        /// <summary>
        /// Provides thread safe indexed access to the certificates.
        /// </summary>
        /// <param name="key">The name of the certificate to access.</param>
        public new CertificateElement this[string key]
        {
            // BaseGet returns null when no element has this id.
            get { return (CertificateElement)this.BaseGet(key); }
        }
    }
}
