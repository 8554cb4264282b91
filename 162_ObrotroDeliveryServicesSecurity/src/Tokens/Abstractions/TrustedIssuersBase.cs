namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Keyed collection of trusted issuers, plus the certificate for tokens issued by the local
    /// service.
    /// </summary>
    public class TrustedIssuersBase : Dictionary<string, ITrustedIssuer>, ITrustedIssuers
    {
        public TrustedIssuersBase(X509Certificate2 decipher)
        {
            this.DecipherCertificate = decipher;
        }

        /// <summary>
        /// Copies the given entries; a null source throws from the Dictionary constructor.
        /// </summary>
        public TrustedIssuersBase(IDictionary<string, ITrustedIssuer> trustedIssuers, X509Certificate2 decipher) : base(trustedIssuers)
        {
            this.DecipherCertificate = decipher;
        }

        /// <summary>
        /// Gets the certificate used to decrypt security tokens that were issued by the local token service.
        /// </summary>
        public X509Certificate2 DecipherCertificate { get; protected set; }
    }
}
