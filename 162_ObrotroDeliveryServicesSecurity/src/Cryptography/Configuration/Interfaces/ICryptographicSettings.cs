namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces
{
    /// <summary>
    /// The Cryptography settings interface.
    /// </summary>
    public interface ICryptographicSettings
    {
        #region Public Properties

        /// <summary>
        /// Gets the XML signature algorithms.
        /// </summary>
        IXmlSignatures XmlSignatureAlgorithms { get; }

        /// <summary>
        /// Gets the HMAC settings.
        /// </summary>
        IHmacSettingsCollection HmacSettings { get; }

        #endregion
    }
}
