/*
 * Derives display text and status flags for one ICertificate: an expiry state, an about-to-expire
 * warning and a localized keys message. Each property reads the wrapped certificate on every call,
 * with no caching. Equality and hashing follow the wrapped certificate, so statuses over equal
 * certificates compare equal.
 */
using System;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    /// <summary>
    /// Object to hold details about the status of a given certificate
    /// </summary>
    public class CertificateStatus : ICertificateStatus
    {
        /// <summary>
        /// A null certificate is rejected here, so the properties can read it without checks.
        /// </summary>
        public CertificateStatus(ICertificate certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            Certificate = certificate;
        }

        private ICertificate Certificate { get; set; }

        /// <summary>
        /// Friendly name of the certificate in question
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return Certificate.FriendlyName;
            }
        }

        public bool IsCertificateInvalid
        {
            get
            {
                return (!Certificate.IsValid);
            }
        }

        public bool IsCertificateExpired
        {
            get
            {
                InvalidCertificateReason? invalidReason = Certificate.InvalidReason;
                // True only when a reason is present and equals CertificateExpired; a null reason
                // gives false.
                return (InvalidCertificateReason.CertificateExpired == invalidReason) && invalidReason.HasValue;
            }
        }

        public bool IsCertificateAboutToExpire
        {
            get
            {
                if (Certificate.IsValid)
                {
                    // TimeSpan.Days truncates, so 59 days 23 hours counts as 59 and warns, while
                    // 60 days 1 hour does not; a negative span also counts as under 60.
                    return Certificate.TimeBeforeExpired.Days < 60;
                }
                return false;
            }
        }

        public string ExpirationDateString
        {
            get
            {
                return Certificate.ExpirationDateString;
            }
        }

        public string SecurityKeysString
        {
            get
            {
                // Picks the expired or not-expired resource template by comparing the expiry in
                // UTC with the current UTC time, then fills it with the expiration date string.
                return String.Format(((Certificate.ExpiryDate.ToUniversalTime() < DateTime.UtcNow) ? Resources.SecurityKeys_Expired : Resources.SecurityKeys_Not_Expired)
                    , Certificate.ExpirationDateString);
            }
        }

        public bool Equals(CertificateStatus other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Defers to the certificates' own Equals, so for Certificate wrappers the wrapped
            // X509Certificate2 objects decide.
            return Equals(other.Certificate, Certificate);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(CertificateStatus)) return false;
            return Equals((CertificateStatus)obj);
        }

        public override int GetHashCode()
        {
            // Matches Certificate.GetHashCode, which also hashes the raw certificate and uses zero
            // when it is missing.
            if (Certificate == null || Certificate.RawCertificate == null)
            {
                return 0;
            }

            return Certificate.RawCertificate.GetHashCode(); 
        }
    }
}
