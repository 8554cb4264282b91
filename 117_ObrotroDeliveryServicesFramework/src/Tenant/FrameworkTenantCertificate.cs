using System;
using System.Linq;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant
{
    /// <summary>
    /// Represents a framework unit of a certificate
    /// </summary>
    [Serializable]
    public class FrameworkTenantCertificate
    {
        private string thumbprint;

        /// <summary>
        /// Creates a new instance of a FrameworkTenantCertificate
        /// </summary>
        public FrameworkTenantCertificate()
        {
        }

        /// <summary>
        /// Constructs a Framework Tenant Certificate object based on an existing instance
        /// </summary>
        /// <param name="from">The certificate to copy</param>
        public FrameworkTenantCertificate(FrameworkTenantCertificate from)
        {
            this.Thumbprint = from.Thumbprint;
        }

        /// <summary>
        /// The certificate thumbprint
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        [XmlAttribute("thumbprint")]
        public string Thumbprint
        {
            get
            {
                return this.thumbprint;
            }
            set
            {
                // Null and empty thumbprints are rejected on every assignment, including during
                // XML deserialization.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("thumbprint");
                }
                this.thumbprint = value;
            }
        }

        /// <summary>
        /// Validates a framework tenant certificate object
        /// </summary>
        /// <param name="certificate">Thet certificate to validate</param>
        public static void ValidateTenantCertificate(FrameworkTenantCertificate certificate)
        {
            // Only the character set is checked; length is not.
            if (!IsWellFormedCertificateThumbprint(certificate.Thumbprint))
            {
                throw new ArgumentOutOfRangeException("certificate.Thumbprint");
            }
        }

        /// <summary>
        /// Verifies the safeness and characterset of a certificate thumbprint
        /// </summary>
        /// <param name="thumbprint">The thumbprint to check</param>
        /// <returns>True if the string only contains characters from a-f, A-F and 0-9, otherwise false</returns>
        public static bool IsWellFormedCertificateThumbprint(string thumbprint)
        {
            // A null thumbprint throws here, and an empty string passes because All is true for an
            // empty sequence.
            return thumbprint.All(
                c => "abcdefABCDEF0123456789".IndexOf(c) != -1);
        }
    }
}
