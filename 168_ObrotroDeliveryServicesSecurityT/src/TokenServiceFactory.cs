/*
 * Supplies the SAML 1.1 TokenService for the base factory: CreateService passes every
 * configuration value unchanged to the TokenService constructor.
 */
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    public class TokenServiceFactory : TokenServiceFactoryBase
    {
        protected override ITokenService CreateService(string id, string displayName, IRelyingParties relyingParties, ITrustedIssuers trustedIssuers, ICollection<Uri> allowedAudiences, IClaimsPrincipalFactory claimsPrincipalFactory)
        {
            // Each call builds a new service, and nothing is cached here.
            return new TokenService(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsPrincipalFactory);
        }
    }
}
