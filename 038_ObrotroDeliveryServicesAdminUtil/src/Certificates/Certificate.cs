/*
 * Wraps an X509Certificate2 behind ICertificate and reads names, thumbprint and dates directly
 * from it. The certificate comes in either through the constructor or through Import, which parses
 * raw bytes and replaces the wrapped one. Every property goes through RawCertificate. An instance
 * built with the parameterless constructor therefore needs Import before any property is read.
 * Common-name parsing and PFX export are handed to CertificateHelpers, and equality and hashing
 * follow the wrapped certificate.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    public class Certificate : ICertificate
    {
        /// <summary>
        /// Null until the certificate constructor or a successful Import sets it; it is not
        /// readonly because Import replaces it.
        /// </summary>
        private X509Certificate2 WrappedCertificate;

        /// <summary>
        /// Used by Import: the private key goes into the machine key store, is marked exportable so
        /// the PFX export in RawData can carry it, and is kept in the store.
        /// </summary>
        public const X509KeyStorageFlags CertificateImportFlags =  X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable |
                                                             X509KeyStorageFlags.PersistKeySet;

        /// <summary>
        /// Needed by CertificateHelpers, which creates this type through Activator.CreateInstance
        /// and then calls Import.
        /// </summary>
        public Certificate()
        {
        }
        public Certificate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            WrappedCertificate = certificate;
        }

        public string FriendlyName
        {
            get
            {
                string certificateDescription = RawCertificate.FriendlyName;

                // With no friendly name in the store, this falls back to the subject common name,
                // e.g. subject "CN=web01" gives "web01".
                return (string.IsNullOrEmpty(certificateDescription)) ? IssuedTo : certificateDescription;
            }
        }
        public string IssuedBy
        {
            get
            {
                return CertificateHelpers.GetCommonName(RawCertificate.IssuerName);
            }
        }
        public string IssuedTo
        {
            get
            {
                return CertificateHelpers.GetCommonName(RawCertificate.SubjectName);
            }
        }
        public string Host
        {
            get
            {
                return RawCertificate.GetNameInfo(X509NameType.DnsName, false);
            }
        }
        public string Thumbprint
        {
            get
            {
                return RawCertificate.GetCertHashString();
            }
        }

        public bool IsValid
        {
            get { return true; }
        }
        public InvalidCertificateReason? InvalidReason
        {
            get { return null; }
        }

        public TimeSpan TimeBeforeExpired
        {
            get
            {
                DateTime time = RawCertificate.NotAfter;
                // NotAfter is converted to UTC before the current UTC time is subtracted. A
                // certificate ending ten days from now gives about ten days, and an expired one
                // gives a negative span.
                return (time.ToUniversalTime()).Subtract(SystemTime.UtcNow);
            }
        }

        public DateTime ExpiryDate 
        {
            get
            {
                return RawCertificate.NotAfter;
            }
        }

        public DateTime NotValidBeforeDate
        {
            get
            {
                return RawCertificate.NotBefore;
            }
        }

        public string ExpirationDateString
        {
            get
            {
                return RawCertificate.GetExpirationDateString();
            }
        }

        public string EffectiveDateString
        {
            get
            {
                return RawCertificate.GetEffectiveDateString();
            }
        }

        /// <summary>
        /// Any failure while showing the dialog is traced and swallowed, so callers see no
        /// exception from here.
        /// </summary>
        public virtual void DisplayCertificateProperties(IntPtr window)
        {
            try
            {
                X509Certificate2UI.DisplayCertificate(RawCertificate, window);
            }
            catch (Exception e)
            {
                Logging.Logger.TraceException(e, "Error while trying to display certificate");
            }
        }

        public X509Certificate2 RawCertificate
        {
            get
            {
                return WrappedCertificate;
            }
        }
        public byte[] RawData
        {
            get
            {
                return CertificateHelpers.ExportToRawData(RawCertificate);
            }
        }

        public void Import(byte[] rawData)
        {
            if (rawData == null || rawData.Length == 0)
            {
                throw new ArgumentOutOfRangeException("rawData");
            }
            // The new certificate is assigned only after its Import returns, so a failing import
            // leaves the previously wrapped certificate in place.
            var certificate = new X509Certificate2();
            certificate.Import(rawData, string.Empty, CertificateImportFlags);
            WrappedCertificate = certificate;
        }

        public bool Equals(Certificate other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Uses object.Equals, so two wrappers are equal when their X509Certificate2 objects
            // are, and two wrappers without certificates are equal.
            return Equals(other.RawCertificate, RawCertificate);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact type, so a subclass instance never equals a Certificate, even
            // over the same certificate.
            if (obj.GetType() != typeof(Certificate)) return false;
            return Equals((Certificate)obj);
        }

        public override int GetHashCode()
        {
            // An instance without a certificate hashes to zero.
            int certificateHashCode = RawCertificate != null ? RawCertificate.GetHashCode() : 0;

            return certificateHashCode;
        }
    }
}
