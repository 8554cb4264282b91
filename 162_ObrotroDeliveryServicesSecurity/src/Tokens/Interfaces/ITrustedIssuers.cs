namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Represents a collection of trusted issuers.
    /// </summary>
    public interface ITrustedIssuers : IDictionary<string, ITrustedIssuer>
    {
        #region Public Properties

        /// <summary>
        /// Gets the default Decipher Certificate if any.
        /// </summary>
        /// <remarks>
        /// This should generally be the same for all collections in a given service.
        /// </remarks>
        X509Certificate2 DecipherCertificate { get; }
        #endregion
    }
}
