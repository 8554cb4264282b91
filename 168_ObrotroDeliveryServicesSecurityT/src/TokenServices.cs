#region

using System;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers;

#endregion

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    /// <summary>
    /// Class contains logic for retreiving the appropriate TokenService
    /// </summary>
    public class TokenServices : TokenServicesBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="certificateManager">certificateManager</param>
        /// <param name="claimsPrincipalFactory">claimsPrincipalFactory</param>
        public TokenServices(ICertificateManager certificateManager, IClaimsPrincipalFactory claimsPrincipalFactory)
            : base(certificateManager, claimsPrincipalFactory)
        {
        }

        /// <summary>
        /// Method checks and returns the appriopriate token service for the serialized token.
        /// 1. Tries to understand the token and gets the relyingPartyId - relying party is the one who has to accept the token.
        /// 2. From the TokenServices collection, finds the service registered for that relying party.
        /// </summary>
        /// <param name="serializedToken">serializedSamlToken</param>
        /// <exception cref="RelyingPartyNotFoundException"></exception>
        /// <returns></returns>
        public override ITokenService ServiceForToken(string serializedToken)
        {
            // An empty string is rejected the same way as null, before any attempt to parse the
            // token.
            if (string.IsNullOrEmpty(serializedToken))
            {
                throw new ArgumentNullException("serializedToken");
            }

            var assertion = Assertion.XmlFromToken(serializedToken);

            string relyingPartyId = Assertion.GetRelyingPartyId(assertion);

            // A null or empty relying party is rejected here, before the lookup; this exception
            // carries no message, unlike the unknown-party case below.
            if (string.IsNullOrEmpty(relyingPartyId))
            {
                Saml11Tracer.Tracer.WriteError("[ServiceForToken] The requested relying party was empty");
                throw new RelyingPartyNotFoundException();
            }

            // Checking the key first means an unregistered relying party raises
            // RelyingPartyNotFoundException instead of reaching the indexer with an unknown key.
            if(!this.ContainsKey(relyingPartyId))
            {
                Saml11Tracer.Tracer.WriteError("[ServiceForToken] The requested relying party: {0} was not found", relyingPartyId);

                throw new RelyingPartyNotFoundException(Saml11Localiser.RelyingPartyNotFound(
                    relyingPartyId, string.Empty));
            }

            // Only reached for a relying party that passed the key check above.
            return this[relyingPartyId];
        }
    }
}
