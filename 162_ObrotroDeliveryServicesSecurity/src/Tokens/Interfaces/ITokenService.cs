namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;
    using System.Collections.Generic;

    using Security.Claims.Interfaces;
    using Security.Messages;

    /// <summary>
    /// This is an abstraction of a Secure Token Service.
    /// </summary>
    /// <remarks>
    /// Defined by: http://docs.oasis-open.org/wsfed/federation/v1.2/os/ws-federation-1.2-spec-os.html
    /// 
    /// The Token Service is responsible for issuing all principal claims and only those claims
    /// a given principal is entitled to. 
    /// 
    /// There are multiple types of tokens, and both of these implement privacy concerns
    /// by guaranteeing a principal will not receive more information than they are allowed access to. 
    /// 
    /// 1. Base Token
    ///     This token as applies only to the Token Service itself (i.e. STS), and this token
    ///     contains all the claims provided to this principal.  This token can be used later by
    ///     the principal to extend the lifetime of the token.
    ///     
    ///     Additionally, if they request tokens for a specific service they may do so.
    ///     
    /// 2. Service/Relying Party Token
    ///     One may request a token only for a given service (i.e. relying party/applies to), as usually, 
    ///     their access is unique to the service they wish to use.
    /// 
    /// If there is no Relying Party for a specific request all claims will be given in the form of a base token.
    /// It is assumed if the proper configuration of audience elements, relying parties are configured the implementor
    /// can determine configuration errors.  
    /// 
    /// This also allows for eager loading of claims.
    /// 
    /// Note we also encapsulate concepts of Actas from the Client Trust (car) specifications.
    /// </remarks>
    public interface ITokenService
    {
        #region Public Properties

        /// <summary>
        /// Gets the token service Id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the token service display name.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets the relying party collection.
        /// </summary>
        IRelyingParties RelyingParties { get; }

        /// <summary>
        /// Gets the trusted issuers collection.
        /// </summary>
        ITrustedIssuers TrustedIssuers { get; }

        /// <summary>
        /// Gets the allowed audiences for this token service.
        /// </summary>
        ICollection<Uri> AllowedAudiences { get; }

        /// <summary>
        /// Gets the claims principal factory.
        /// </summary>
        IClaimsPrincipalFactory ClaimsPrincipalFactory { get; }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Generates a token for this service itself.
        /// </summary>
        /// <param name="principal">
        /// The input claims principal.
        /// </param>
        /// <param name="tokenRequest">
        /// The token request.
        /// </param>
        /// <returns>
        /// The new IToken.
        /// </returns>
        /// <remarks>
        /// This token is valid for the STS only, and on it's invocation the STS
        /// should decipher the token and add any additional claims it sees fit. This is
        /// so this token can be used as a base token internally.
        /// </remarks>
        IToken TokenForSelf(IClaimsPrincipal principal, RequestToken tokenRequest);
            
        /// <summary>
        /// Generates a token for the service requested in the
        /// token request. This includes the given set of claims.
        /// </summary>
        /// <param name="principal">
        /// The principal.
        /// </param>
        /// <param name="tokenRequest">
        /// The token request.
        /// </param>
        /// <returns>
        /// The IToken.
        /// </returns>
        /// <remarks>
        /// This token is not able to be decipher by this STS, and must be sent to the service
        /// requesting the token.
        /// </remarks>
        IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest);

        /// <summary>
        /// Gets a new token for a relying party
        /// based on a request token.
        /// </summary>
        /// <param name="principal">
        /// The principal.
        /// </param>
        /// <param name="tokenRequest">
        /// The request token.
        /// </param>
        /// <returns>
        /// The RequestTokenResponse.
        /// </returns>
        RequestTokenResponse TokenRequest(IClaimsPrincipal principal, RequestToken tokenRequest);

        /// <summary>
        /// Refreshes a token.
        /// </summary>
        /// <remarks>
        /// Token refreshes can occur if the token is valid. This includes requests to extend the
        /// token lifetime from the Relying Party or the TokenService itself. 
        /// 
        /// Only the lifetime can be changed in the refresh call. All other properties are copied in the origin
        /// token.
        /// 
        /// One may not refresh a token on their own.
        /// </remarks>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="lifetime">
        /// The lifetime.
        /// </param>
        /// <returns>
        /// The IToken.
        /// </returns>
        IToken TokenRefresh(IToken token, TimeSpan lifetime);

        /// <summary>
        /// We may also refresh tokens on request.
        /// </summary>
        /// <param name="refreshRequest">
        /// The refresh request.
        /// </param>
        /// <returns>
        /// The RequestTokenResponse.
        /// </returns>
        RequestTokenResponse RefreshTokenRequest(RefreshToken refreshRequest);

        /// <summary>
        /// Creates a token from a serialized token.
        /// </summary>
        /// <param name="tokenString">
        /// The serialized token.
        /// </param>
        /// <returns>
        /// A new IToken
        /// </returns>
        IToken Deserialize(string tokenString);

        /// <summary>
        /// Verifies whether or not the audience is acceptable for this token service.
        /// </summary>
        /// <param name="serviceUrl">
        /// The service url.
        /// </param>
        void VerifyAudience(Uri serviceUrl);

        #endregion
    }
}
