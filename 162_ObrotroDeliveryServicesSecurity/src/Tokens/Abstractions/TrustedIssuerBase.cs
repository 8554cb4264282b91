namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Security.Cryptography.Signature;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// An issuer whose tokens are accepted, holding the certificate that decrypts them, the
    /// certificate that verifies their signatures, and its endpoint.
    /// </summary>
    public class TrustedIssuerBase : ITrustedIssuer
    {
        /// <summary>
        /// No argument is checked, so any of the values may be null.
        /// </summary>
        public TrustedIssuerBase(string id, X509Certificate2 decipher, X509Certificate2 verify, IXmlSignature xmlSignatureAlgorithm, Uri location)
        {
            this.Id = id;
            this.DecipherCertificate = decipher;
            this.VerifyCertificate = verify;
            this.Location = location;

            // Set the xml. signature algorithm.
            this.XmlSignatureAlgorithm = xmlSignatureAlgorithm;
        }

        /// <summary>
        /// Gets the identifier to be used for fail-overs/token exchanges.
        /// </summary>
        public string Id { get; protected set; }

        /// <summary>
        /// Gets the certificate used to decrypt tokens issued by this trusted issuer.
        /// </summary>
        public X509Certificate2 DecipherCertificate { get; protected set; }

        /// <summary>
        /// Gets the certificate used to verify tokens issued by this trusted issuer.
        /// </summary>
        public X509Certificate2 VerifyCertificate { get; protected set; }

        /// <summary>
        /// Gets the signature algorithm for the certificate.
        /// </summary>
        public IXmlSignature XmlSignatureAlgorithm { get; protected set; }

        /// <summary>
        /// Gets the endpoint from which the trusted issuer validates tokens and issues new tokens.
        /// </summary>
        public Uri Location { get; protected set; }
    }
}
