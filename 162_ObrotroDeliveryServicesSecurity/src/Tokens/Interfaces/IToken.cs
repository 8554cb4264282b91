namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;

    using Security.Claims.Interfaces;
    using Security.Tokens.Exceptions;

    /// <summary>
    /// Represents a token included tokens we are able to deserialize, we can verify, etc..
    /// </summary>
    public interface IToken
    {
        #region Public Properties

        /// <summary>
        /// Gets the Id of the claims principal in this token.
        /// </summary>
        string Owner { get; }

        /// <summary>
        /// Gets the relying party.
        /// </summary>
        IRelyingParty RelyingParty { get; }

        /// <summary>
        /// Gets the trusted issuer.
        /// </summary>
        ITrustedIssuer Issuer { get; }

        /// <summary>
        /// Gets the token's expiration date.
        /// </summary>
        DateTime Expiry { get; }

        /// <summary>
        /// Gets the token's Start.
        /// </summary>
        DateTime Start { get; }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Determines if the token is currently valid (i.e. now is not before Start or after Expiry).
        /// </summary>
        /// <returns>
        /// True if valid otherwise false.
        /// </returns>
        bool IsValid();

        /// <summary>
        /// Gets the Xml serialized token data.
        /// </summary>
        /// <returns>
        /// The serialized data.
        /// </returns>
        string Serialize();
        #endregion

        /// <summary>
        /// Gets the principal this token is for.
        /// </summary>
        IClaimsPrincipal Principal { get; }

        /// <summary>
        /// Gets the service url.
        /// </summary>
        string ServiceUrl { get; }

        /// <summary>
        /// Gets the required token template url.
        /// </summary>
        string RequiredTokenTemplate { get; }
    }
}
