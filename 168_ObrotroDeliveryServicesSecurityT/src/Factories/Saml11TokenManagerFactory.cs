/*
 * Supplies the SAML 1.1 form of the token manager factory by overriding two hooks of its base
 * class: one builds empty token services, the other builds the token service factory.
 */
using System.IdentityModel.Configuration;
using System.IdentityModel.Selectors;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Security.Claims;

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories
{
    public class Saml11TokenManagerFactory : TokenManagerFactoryBase
    {        
        /// <summary>
        /// Adds no state; all three dependencies go to the base unchanged.
        /// </summary>
        public Saml11TokenManagerFactory( ITokenManagerSettings tokenManagerSettings, IClaimsPrincipalFactory claimsPrincipalFactory,
		ICertificateManager certificateManager )
            : base( tokenManagerSettings, claimsPrincipalFactory, certificateManager )
        {
        }

	protected override ITokenServices CreateEmptyTokenServices()
	{
		// Uses the certificate manager and claims principal factory fields inherited from the
		// base.
		return new TokenServices( certificateManager, claimsPrincipalFactory );
	}

        protected override ITokenServiceFactory GetTokenServiceFactory()
        {
            // Each call returns a new factory instance.
            return new TokenServiceFactory();
        }
    }
}
