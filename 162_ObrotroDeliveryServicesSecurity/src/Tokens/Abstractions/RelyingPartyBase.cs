namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Security.Cryptography.Signature;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// One relying party, holding the certificate that encrypts its tokens, the certificate that
    /// signs them, and its lifetime limits.
    /// </summary>
    public class RelyingPartyBase : IRelyingParty
    {
        /// <summary>
        /// Defaults to a one-hour default lifetime and a one-day maximum lifetime.
        /// </summary>
        public RelyingPartyBase(string id, X509Certificate2 encipher, X509Certificate2 signing, IXmlSignature xmlSignatureAlgorithm) : this(id, encipher, signing, xmlSignatureAlgorithm, new TimeSpan(1, 0, 0), new TimeSpan(1, 0, 0, 0))
        {
        }

        /// <summary>
        /// No argument is checked here, so null certificates or a null signature algorithm are
        /// stored as given.
        /// </summary>
        public RelyingPartyBase(string id, X509Certificate2 encipher, X509Certificate2 signing, IXmlSignature xmlSignatureAlgorithm, TimeSpan defaultLifetime, TimeSpan maxLifetime)
        {
            this.Id = id;
            this.EncipherCertificate = encipher;
            this.SigningCertificate = signing;
            this.DefaultTokenLifetime = defaultLifetime;
            // TokenBase later caps expiry at this value, so it should not be less than
            // DefaultTokenLifetime.
            this.MaxTokenLifetime = maxLifetime;

            // Set the xml. signature algorithm.
            this.XmlSignatureAlgorithm = xmlSignatureAlgorithm;
        }

        /// <summary>
        /// Gets the unique identifier that serves to link the relying party to its security properties.
        /// </summary>
        public string Id { get; protected set; }

        /// <summary>
        /// Gets the certificate used to encrypt security tokens issued by the token service to this relying party.
        /// </summary>
        public X509Certificate2 EncipherCertificate { get; protected set; }

        /// <summary>
        /// Gets the certificate used to sign the security tokens provided to this relying party.
        /// </summary>
        public X509Certificate2 SigningCertificate { get; protected set; }

        /// <summary>
        /// Gets or sets signature algorithm for the token.
        /// </summary>
        public IXmlSignature XmlSignatureAlgorithm { get; protected set; }

        /// <summary>
        /// Gets or sets the default token lifetime.
        /// </summary>
        public TimeSpan DefaultTokenLifetime { get; set; }

        /// <summary>
        /// Gets or sets the maximum token lifetime.
        /// </summary>
        public TimeSpan MaxTokenLifetime { get; set; }
    }
}
