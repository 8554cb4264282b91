using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices
{
    /// <summary>
    /// Contract for the token service operations; TokenRefreshFailed, TokenDestroyFailed and
    /// TokenForServiceFailed in AuthCoreLogger give the matching log entries.
    /// </summary>
    public interface ITokenServicesManager
    {
        /// <summary>
        /// The registered Token Service
        /// </summary>
        ITokenService TokenService { get;}

        /// <summary>
        /// Request a new token from the STS.
        /// </summary>
        /// <param name="requestToken"></param>
        /// <param name="authenticationToken"></param>
        /// <returns></returns>
        RequestTokenResponse RequestToken(RequestToken requestToken, IToken authenticationToken);

        /// <summary>
        /// Destroy the provided token.
        /// </summary>
        /// <param name="destroyToken"></param>
        /// <returns></returns>
        DestroyTokenResponse DestroyToken(DestroyToken destroyToken);

        /// <summary>
        /// Refresh the provided token about to expire.
        /// </summary>
        /// <param name="refreshToken"></param>
        /// <returns></returns>
        RequestTokenResponse RefreshToken(RefreshToken refreshToken);
    }
}
