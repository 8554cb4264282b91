/*
 * Stores the inputs needed to create a TokenValidationManagerBase and builds a new one on each
 * CreateTokenValidationManager call. Every manager therefore constructs its own set of validation
 * services.
 */
using System;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    public class TokenValidationManagerFactoryBase
    {
        protected readonly ITokenValidationManagerSettings tokenValidationManagerSettings;
        protected readonly IClaimsPrincipalFactory claimsPrincipalFactory;
        protected readonly ITokenManager tokenManager;

        public TokenValidationManagerFactoryBase(ITokenValidationManagerSettings tokenValidationManagerSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ITokenManager tokenManager)
        {
            if (tokenValidationManagerSettings == null)
            {
                throw new ArgumentNullException("tokenValidationManagerSettings");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            this.tokenValidationManagerSettings = tokenValidationManagerSettings;
            // A null claims principal factory is allowed here and replaced with
            // ClaimsPrincipalFactoryBase, so the manager constructor's null check on it does not
            // fire for managers built through this factory.
            this.claimsPrincipalFactory = claimsPrincipalFactory ?? new ClaimsPrincipalFactoryBase();
            
            this.tokenManager = tokenManager;
        }
        public virtual ITokenValidationManager CreateTokenValidationManager()
        {
            return new TokenValidationManagerBase(tokenValidationManagerSettings, claimsPrincipalFactory, tokenManager);
        }
    }
}
