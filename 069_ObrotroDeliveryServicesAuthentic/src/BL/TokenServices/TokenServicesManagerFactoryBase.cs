/*
 * Stores the validated settings and token manager, and creates a new TokenServicesManagerBase on
 * each CreateTokenServicesManager call. The token service id is resolved, and a bad one rejected
 * with a configuration error, when a manager is created, not when the factory is built.
 */
using System;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices;
using Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices
{
    public class TokenServicesManagerFactoryBase
    {
        protected readonly ITokenServicesSettings TokenServicesSettings;
        protected readonly ITokenManager TokenManager;

        public TokenServicesManagerFactoryBase(ITokenServicesSettings tokenServicesSettings, ITokenManager tokenManager)
        {
            if (tokenServicesSettings == null)
            {
                throw new ArgumentNullException("tokenServicesSettings");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            TokenServicesSettings = tokenServicesSettings;
            TokenManager = tokenManager;
        }

        /// <summary>
        /// Virtual so that a subclass can supply a different manager from the same inputs.
        /// </summary>
        public virtual ITokenServicesManager CreateTokenServicesManager()
        {
            return new TokenServicesManagerBase(TokenServicesSettings, TokenManager);
        }
    }
}
