using System.Security.Cryptography.X509Certificates;

using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Configuration;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Certificates.Configuration.Factories
{
    /// <summary>
    /// Creates certificate managers from the certificate manager configuration section.
    /// </summary>
    public class CertificateManagerConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/certificateManager";
        private readonly string SectionPath;

        private readonly ICryptographicSettings CryptographicSettings;
        private readonly ICertificateStore CertificateStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateManagerConfigurationParser"/> class.
        /// </summary>
        /// <param name="sectionPath">The path of the configuration section.</param>
        /// <param name="certificateStore">The certificate store.</param>
        /// <param name="cryptographicSettings">The cryptographic settings.</param>
        public CertificateManagerConfigurationParser(string sectionPath, ICertificateStore certificateStore, ICryptographicSettings cryptographicSettings)
        {
            if (certificateStore == null)
            {
                throw new System.ArgumentNullException("certificateStore");
            }

            // A null or empty path falls back to the default section path.
            this.SectionPath = string.IsNullOrEmpty(sectionPath) ? CertificateManagerConfigurationParser.DefaultSectionPath : sectionPath;
            // A missing settings object is replaced with default cryptographic settings, so the
            // manager never gets null settings.
            this.CryptographicSettings = cryptographicSettings == null 
                ? new CryptographicSettingsBase { XmlSignatureAlgorithms = new XmlSignaturesBase() } 
                : cryptographicSettings;

            this.CertificateStore = certificateStore;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateManagerConfigurationParser"/> class.
        /// </summary>
        /// <param name="certificateStore">The certificate store.</param>
        /// <param name="cryptographicSettings">The cryptographic settings.</param>
        public CertificateManagerConfigurationParser(ICertificateStore certificateStore, ICryptographicSettings cryptographicSettings)
            : this(CertificateManagerConfigurationParser.DefaultSectionPath, certificateStore, cryptographicSettings)
        {
            //pass defaults, defined above
        }

        /// <summary>
        /// Creates a new certificate manager.
        /// </summary>
        /// <returns>The certificate manager.</returns>
        public CertificateManagerBase CreateCertificateManager()
        {
            // Initialize the CertificateManager reference
            var result = new CertificateManagerBase { CryptographicSettings = this.CryptographicSettings };

            // Retrieve the manager from the configurations
            var section = ConfigurationUtil.GetSection( this.SectionPath ) as CertificateManagerSection;

            // A missing section, or one of another type, yields a manager with no certificates
            // instead of an error.
            if ( section != null )
            {
                var configured = section.GetCertificateDictionary( this.CertificateStore );

                if ( configured != null )
                {
                    foreach ( var common in configured )
                    {
                        // Add the configured certificate
                        result.Add( common.Key, common.Value );
                    }
                }
            }

            return result;
        }
    }
}
