namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    using Cryptography.Signature;

    /// <summary>
    /// Represents a single trusted issuer.
    /// </summary>
    public interface ITrustedIssuer
    {
        #region Public Properties

        /// <summary>
        /// Gets the Id of the issuer.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the decipher certificate.
        /// </summary>
        X509Certificate2 DecipherCertificate { get; }

        /// <summary>
        /// Gets the verify certificate.
        /// </summary>
        X509Certificate2 VerifyCertificate { get; }

        /// <summary>
        /// Gets the XML signature algorithm.
        /// </summary>
        IXmlSignature XmlSignatureAlgorithm { get; }

        /// <summary>
        /// Gets the Url of the location of the token issuer.
        /// </summary>
        Uri Location { get; }

        #endregion
    }
}
