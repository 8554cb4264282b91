/*
 * Declares the operations a concrete token format must supply: issuing a token or a token response
 * for a principal and request, refreshing a token or a refresh request, and parsing a serialized
 * token.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    using System;

    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// The token format's own work: issuing, refreshing and reading its tokens.
    /// </summary>
    public abstract partial class TokenServiceBase
    {
        public abstract IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest);

        public abstract RequestTokenResponse TokenRequest(IClaimsPrincipal principal, RequestToken tokenRequest);

        public abstract IToken TokenRefresh(IToken token, TimeSpan lifetime);

        public abstract RequestTokenResponse RefreshTokenRequest(RefreshToken refreshRequest);

        /// <summary>
        /// Turns a serialized token string back into an IToken. The accepted format is the
        /// implementer's own.
        /// </summary>
        public abstract IToken Deserialize(string tokenString);
    }
}
