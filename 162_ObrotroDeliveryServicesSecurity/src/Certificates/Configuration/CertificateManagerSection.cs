using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Certificates.Configuration
{
    /// <summary>
    /// Provides thread safe access to named certificates in the configuration element.
    /// </summary>
    public class CertificateManagerSection : ConfigurationSection
    {
        private const string CertificatesCollectionName = "certificates";
        
        /// <summary>
        /// Gets the collection of certificate known by the Portal host.
        /// </summary>
        [ConfigurationProperty(CertificatesCollectionName, IsDefaultCollection = true, IsRequired = true)]
        public CertificateCollection Certificates
        {
            get
            {
                return this[CertificatesCollectionName] as CertificateCollection;
            }
        }

        /// <summary>
        /// Retrieves all manageable certificates, the certificates in the current configuration file and the certificates in the Delivery 
        /// Services certificate store.
        /// </summary>
        /// <param name="dsCertificateStore">
        /// The Delivery Services certificate store.
        /// </param>
        /// <returns>The configured certificates found in the store, keyed by name.</returns>
        public IDictionary<string, X509Certificate2> GetCertificateDictionary( ICertificateStore dsCertificateStore )
        {
            if ( dsCertificateStore == null )
            {
                throw new ArgumentNullException( "dsCertificateStore" );
            }

            // The store is read once, then each configured element is matched against this one
            // snapshot.
            var storeCertificates = dsCertificateStore.Certificates;
            var result = new Dictionary<string, X509Certificate2>();

            foreach (CertificateElement named in this.Certificates)
            {
                // Copied into a local so the lambda captures this iteration's element.
                var element = named;
                var name = named.Id;
                // Case-insensitive comparison, the same rule that GetCertificate in the store
                // uses.
                var certificate = storeCertificates.FirstOrDefault(c => string.Compare(c.Thumbprint, element.Thumbprint, true) == 0);

                // Elements with an empty id or no matching certificate are skipped with a warning
                // rather than failing the whole load.
                if (!string.IsNullOrEmpty(name) && certificate != null)
                {
                    Trace.Tracer.WriteVerbose("Adding certificate {0} [{1}] to dictionary", name, certificate.Thumbprint);
                    // Dictionary.Add throws if the same name appears twice, though the collection
                    // key normally prevents duplicate ids.
                    result.Add(name, certificate);
                }
                else
                {
                    Trace.Tracer.WriteWarning("Certificate {0} [{1}] was not found in the Delivery Services certificate store", name, element.Thumbprint);
                }
            }

            return result;
        }
    }
}
