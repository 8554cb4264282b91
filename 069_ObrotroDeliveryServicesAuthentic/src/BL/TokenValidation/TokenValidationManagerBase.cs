/*
 * Builds one TokenValidationServiceBase per configured validation service at construction and
 * exposes them by id. Each service receives its own settings plus the shared claims principal
 * factory and token manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    public class TokenValidationManagerBase : ITokenValidationManager
    {
        protected readonly ITokenValidationManagerSettings tokenValidationManagerSettings;
        /// <summary>
        /// Ids are matched ignoring case, so two ids that differ only in case collide: the second
        /// Add throws ArgumentException and construction fails.
        /// </summary>
        protected readonly Dictionary<string, ITokenValidationService> tokenValidationServiceDictionary = new Dictionary<string,ITokenValidationService>(StringComparer.OrdinalIgnoreCase);
      

        public TokenValidationManagerBase(ITokenValidationManagerSettings tokenValidationManagerSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ITokenManager tokenManager)
        {
            if (claimsPrincipalFactory == null)
            {
                throw new ArgumentNullException("claimsPrincipalFactory");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            if (tokenValidationManagerSettings == null)
            {
                throw new ArgumentNullException( "tokenValidationManagerSettings" );
            }

            this.tokenValidationManagerSettings = tokenValidationManagerSettings;
            // Walks the settings by key, but each entry's own Id, not the settings key, becomes
            // the lookup key.
            foreach (var serviceSettings in tokenValidationManagerSettings.ValidationServices.Keys.Select(serviceSettingKey => tokenValidationManagerSettings.ValidationServices[serviceSettingKey]))
            {
                tokenValidationServiceDictionary.Add(serviceSettings.Id, new TokenValidationServiceBase(serviceSettings, claimsPrincipalFactory, tokenManager));
            }
        }

        /// <summary>
        /// Returns the field itself rather than a copy, so callers see, and can change, the same
        /// instances.
        /// </summary>
        public IDictionary<string, ITokenValidationService> TokenValidationServices
        {
            get
            {
                return tokenValidationServiceDictionary;
            }
        }
    }
}
