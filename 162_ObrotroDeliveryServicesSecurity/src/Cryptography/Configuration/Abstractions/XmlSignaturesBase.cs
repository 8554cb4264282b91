/*
 * Maps the name of a certificate's signature algorithm to the XML signature settings used with it,
 * and comes preloaded with sha1RSA and sha256RSA. GetSignature accepts only certificates with RSA
 * keys and throws NotSupportedException when no entry matches.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Cryptography.Signature;
    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// The XML signature algorithms by the name of the certificate signature algorithm they go
    /// with (e.g. "sha1RSA", "sha256RSA"), compared without regard to case. A new instance knows
    /// those two.
    /// </summary>
    public class XmlSignaturesBase : Dictionary<string, IXmlSignature>, IXmlSignatures
    {
        public const string RsaSha1 = "sha1RSA";

        public const string RsaSha256 = "sha256RSA";

        public const string XmlDsigRSASHA256Url = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        public const string XmlDsigSHA256Url = "http://www.w3.org/2001/04/xmlenc#sha256";

        private const string RsaKeyAlgorithm = "1.2.840.113549.1.1.1";

        /// <summary>
        /// Lookups ignore case, so "SHA256RSA" finds the same entry. Because Add throws on an
        /// existing key, adding either preset name again throws ArgumentException, while the
        /// indexer replaces the entry.
        /// </summary>
        public XmlSignaturesBase() : base(StringComparer.OrdinalIgnoreCase)
        {
            this.Add(RsaSha1, new XmlSignature10());
            this.Add(RsaSha256, new XmlSignature11 { SignatureUri = XmlDsigRSASHA256Url, DigestMethod = XmlDsigSHA256Url });
        }

        public IXmlSignature GetSignature(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            // The constant is the standard rsaEncryption object identifier, so a certificate with
            // an elliptic-curve key, for example, is rejected before any lookup.
            if (certificate.PublicKey.Oid.Value != RsaKeyAlgorithm)
            {
                throw new NotSupportedException(string.Format(Resources.OnlyRSACertificatesSupportedFormat, certificate.Thumbprint, certificate.PublicKey.Oid.FriendlyName));
            }

            IXmlSignature signature;
            // The friendly name is tried first, or the OID value when it is null; a certificate
            // signed with sha256RSA gets the XmlSignature11 entry with the SHA-256 URIs.
            if (!this.TryGetValue(certificate.SignatureAlgorithm.FriendlyName ?? certificate.SignatureAlgorithm.Value, out signature))
            {
                throw new NotSupportedException(string.Format(Resources.NoSignatureFoundForCertFormat, certificate.Thumbprint));
            }

            return signature;
        }
    }
}
