using System.Collections.Generic;

using Obrotro.DeliveryServices.Security.Claims;

namespace Obrotro.DeliveryServices.Security.Messages
{
    /// <summary>
    /// What each kind of authentication gives the factory: the claims for the token, the user
    /// they are about and the name of the authentication method.
    /// </summary>
    public abstract partial class RequestTokenResponseFactory<T> where T : RequestTokenResponse, new()
    {
        public abstract string AuthenticationTypeId { get; }

        protected abstract string UserIdentity { get; }

        protected abstract IEnumerable<Claim> GetClaims();
    }
}
