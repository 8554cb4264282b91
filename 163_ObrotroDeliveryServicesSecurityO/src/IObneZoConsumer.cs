using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Security.ObneZo
{
    /// <summary>
    /// Represents an artefact that will gain advantage from 
    /// having ObneZo apply specified behaviour to it.
    /// This presupposes that such a thing is a controller and that consumption
    /// implies inheritance of the consuming type.
    /// </summary>
    public interface IObneZoConsumer
    {
        /// <summary>
        /// Gets the token manager.
        /// </summary>
        ITokenManager TokenManager
        {
            // Read-only, so consumers supply their own token manager rather than having one
            // assigned.
            get;
        }

        /// <summary>
        /// Gets or sets the claims principal.
        /// </summary>
        IClaimsPrincipal ClaimsPrincipal
        {
            get;
            // Settable so that authentication behaviour can attach the resolved principal to the
            // consuming controller.
            set;
        }

        /// <summary>
        /// Gets or sets the requested token service.
        /// </summary>
        ITokenService TokenService
        {
            get;
            // Records which token service the request was challenged or authenticated against.
            set;
        }

        /// <summary>
        /// Gets or sets the authentication token.
        /// </summary>
        IToken AuthenticationToken
        {
            get;
            // Holds the token that authenticated the caller once one has been accepted.
            set;
        }
    }
}
