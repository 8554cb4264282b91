namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System.Collections.Generic;

    using Security.Certificates.Interfaces;
    using Security.Claims.Interfaces;

    /// <summary>
    /// This represents a dictionary of Token Services (i.e. STSs) for clients to connect to.
    /// </summary>
    public interface ITokenServices : IDictionary<string, ITokenService>
    {
        #region Public Properties

        /// <summary>
        /// Gets the global certificate manager.
        /// </summary>
        ICertificateManager CertificateManager { get; }

        /// <summary>
        /// Gets the claims principal factory.
        /// </summary>
        IClaimsPrincipalFactory ClaimsPrincipalFactory { get; }

        #endregion
        
        #region Public Methods and Operators

        /// <summary>
        /// Gets a token service (or null) for the given serialized token.
        /// </summary>
        /// <param name="serializedToken">
        /// The serialized token.
        /// </param>
        /// <returns>
        /// The ITokenService.
        /// </returns>
        ITokenService ServiceForToken(string serializedToken);

        #endregion
    }
}
