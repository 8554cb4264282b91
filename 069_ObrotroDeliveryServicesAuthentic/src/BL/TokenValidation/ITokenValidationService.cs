using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    /// <summary>
    /// Service used to validate the a Token.
    /// </summary>
    public interface ITokenValidationService
    {
        /// <summary>
        /// The well known id for the registered tokenValidationService.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The service used to verify the identity.
        /// </summary>
        ITokenService VerifyingTokenService { get; }

        /// <summary>
        /// Validate and filter claims.
        /// </summary>
        /// <param name="claimsPrincipal"></param>
        /// <returns></returns>
        IClaimsPrincipal FilterClaims(IClaimsPrincipal claimsPrincipal);
    }
}
