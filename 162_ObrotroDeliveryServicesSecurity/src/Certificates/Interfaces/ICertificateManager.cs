namespace Obrotro.DeliveryServices.Security.Certificates.Interfaces
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using Security.Cryptography.Configuration.Interfaces;

    /// <summary>
    /// This interface represents a special dictionary mapping Ids to Certificates.
    /// </summary>
    public interface ICertificateManager : IDictionary<string, X509Certificate2>
    {
        #region Public Properties

        /// <summary>
        /// Gets the cryptographic settings used to initialize this manager.
        /// </summary>
        ICryptographicSettings CryptographicSettings { get; }

        #endregion
    }
}
