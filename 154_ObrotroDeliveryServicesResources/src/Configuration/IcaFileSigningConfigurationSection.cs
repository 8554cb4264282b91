/*
 * Reads the ICA file signing settings from the section element's attributes: an on/off switch that
 * defaults to off, a certificate id and a hash algorithm name.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// Section obrotro.deliveryservices/icaFileSigning: whether ICA files are signed, with which
    /// certificate (its id in the certificate manager) and hash algorithm.
    /// </summary>
    public class IcaFileSigningConfigurationSection : ConfigurationSection
    {
        private const string EnabledAttribute = "enabled";
        private const string CertificateIdAttribute = "certificateId";
        private const string HashAlgorithmAttribute = "hashAlgorithm";

        /// <summary>
        /// The default lets the cast to bool succeed when the attribute is absent.
        /// </summary>
        [ConfigurationProperty(EnabledAttribute, IsRequired = false, DefaultValue = false)]
        public bool Enabled
        {
            get { return (bool)this[EnabledAttribute]; }
            set { this[EnabledAttribute] = value; }
        }

        [ConfigurationProperty(CertificateIdAttribute, IsRequired = false)]
        public string CertificateId
        {
            get { return this[CertificateIdAttribute] as string; }
            set { this[CertificateIdAttribute] = value; }
        }

        /// <summary>
        /// No validator is attached, so any text is accepted when the section loads; the value is
        /// handed back as written.
        /// </summary>
        [ConfigurationProperty(HashAlgorithmAttribute, IsRequired = false)]
        public string HashAlgorithm
        {
            get { return this[HashAlgorithmAttribute] as string; }
            set { this[HashAlgorithmAttribute] = value; }
        }
    }
}
