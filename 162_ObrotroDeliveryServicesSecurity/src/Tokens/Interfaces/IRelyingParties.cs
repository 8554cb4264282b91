namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using Security.Certificates.Interfaces;
    using Security.Cryptography.Signature;

    using Tokens.Configuration.Interfaces;

    /// <summary>
    /// Represents a dictionary of Relying Party entries.
    /// </summary>
    /// <remarks>
    /// Client Library implementors should construct these from the given App URI when constructing tokens.
    /// </remarks>
    public interface IRelyingParties : IDictionary<string, IRelyingParty>
    {
        #region Public Properties

        /// <summary>
        /// Gets the Signing Certificate.
        /// </summary>
        /// <remarks>
        /// Only the last certificate is available. This is to keep track of multiple parties.
        /// </remarks>
        X509Certificate2 SigningCertificate { get; }

        /// <summary>
        /// Gets the default lifetime of relying party tokens.
        /// </summary>
        TimeSpan DefaultTokenLifetime { get; }

        /// <summary>
        /// Gets the maximum lifetime of relying party tokens.
        /// </summary>
        TimeSpan MaxTokenLifetime { get; }
        #endregion
    }
}
