namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;

    /// <summary>
    /// The Xml signature interface.
    /// </summary>
    public interface IXmlSignature
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the signature URI.
        /// </summary>
        string SignatureUri { get; set; }

        /// <summary>
        /// Gets or sets the digest method.
        /// </summary>
        string DigestMethod { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The sign method.
        /// </summary>
        /// <param name="document">
        /// The document.
        /// </param>
        /// <param name="certificate">
        /// The certificate.
        /// </param>
        void Sign(XmlDocument document, X509Certificate2 certificate);

        /// <summary>
        /// The verify.
        /// </summary>
        /// <param name="document">
        /// The document.
        /// </param>
        /// <param name="certificate">
        /// The certificate.
        /// </param>
        /// <returns>
        /// True if verified otherwise false.
        /// </returns>
        bool Verify(XmlDocument document, X509Certificate2 certificate);

        #endregion
    }
}
