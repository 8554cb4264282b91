/*
 * Builds a token manager. The subclass supplies an empty token services map and a format-specific
 * service factory. One token service is then created per configured settings entry, in
 * configuration order, and the filled map is wrapped in a TokenManagerBase. The settings, claims
 * principal factory and certificate manager are captured at construction and passed to every
 * service created.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Properties;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Makes the token manager: one token service for each configured one, made by the token
    /// format's own service factory and held in its own kind of token services.
    /// </summary>
    public abstract class TokenManagerFactoryBase
    {
        protected readonly ITokenManagerSettings tokenManagerSettings;

        protected readonly IClaimsPrincipalFactory claimsPrincipalFactory;

        protected readonly ICertificateManager certificateManager;

        /// <summary>
        /// Only the settings are required here. A null certificate manager is rejected later by
        /// TokenServiceFactoryBase.CreateTokenService.
        /// </summary>
        protected TokenManagerFactoryBase(ITokenManagerSettings tokenManagerSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ICertificateManager certificateManager)
        {
            if (tokenManagerSettings == null)
            {
                throw new ArgumentNullException("tokenManagerSettings");
            }

            this.tokenManagerSettings = tokenManagerSettings;
            this.claimsPrincipalFactory = claimsPrincipalFactory;
            this.certificateManager = certificateManager;
        }

        protected abstract ITokenServices CreateEmptyTokenServices();

        protected abstract ITokenServiceFactory GetTokenServiceFactory();

        public ITokenManager CreateTokenManager()
        {
            var services = this.CreateEmptyTokenServices();
            // The factory is fetched once and reused for every configured service.
            var factory = this.GetTokenServiceFactory();

            foreach (var settings in this.tokenManagerSettings.TokenServiceSettings)
            {
                // Ids must be unique across token services. A repeated id throws before any later
                // service is built, and no manager is returned.
                if (services.ContainsKey(settings.Id))
                {
                    throw new ConfigurationErrorsException(string.Format(Resources.DuplicateTokenServiceKeyFormat, settings.Id));
                }

                services.Add(settings.Id, factory.CreateTokenService(settings, this.certificateManager, this.claimsPrincipalFactory));
            }

            return new TokenManagerBase(services);
        }
    }
}
