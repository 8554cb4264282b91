namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    using Cryptography.Signature;

    /// <summary>
    /// Represents a relying party trusted by this token service.
    /// </summary>
    public interface IRelyingParty
    {
        #region Public Properties

        /// <summary>
        /// Gets the relying party's Id (AppliesTo).
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the token encipher certificate.
        /// </summary>
        X509Certificate2 EncipherCertificate { get; }

        /// <summary>
        /// Gets the token signing certificate, if any.
        /// </summary>
        X509Certificate2 SigningCertificate { get; }

        /// <summary>
        /// Gets the XML signature algorithm.
        /// </summary>
        IXmlSignature XmlSignatureAlgorithm { get; }

        /// <summary>
        /// Gets or sets the default lifetime of tokens for this user.
        /// </summary>
        TimeSpan DefaultTokenLifetime { get; set; }

        /// <summary>
        /// Gets or sets the max lifetime of tokens for this user.
        /// </summary>
        TimeSpan MaxTokenLifetime { get; set; }

        #endregion
    }
}
