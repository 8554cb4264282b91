using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Properties;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Claims;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Does not do validation of the incoming token.
    /// Classes that inherit this class are responsible for doing initial validation.
    /// </summary>
    public class TokenValidationServiceBase : ITokenValidationService
    {
        #region Protected Fields

        /// <summary>
        /// The allowed claim types for this token validation service.
        /// </summary>
        protected IList<String> AllowedClaimTypes;

        /// <summary>
        /// The Claims Principal factory.
        /// </summary>
        protected IClaimsPrincipalFactory ClaimsPrincipalFactory;

        #endregion Protected Fields

        #region Implementation of ITokenValidationService

        /// <summary>
        /// Gets the Token Validation service id
        /// </summary>
        public String Id { get; protected set; }

        /// <summary>
        /// Filters the claims for this token validation service.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal that holds the claims to be filtered.</param>
        /// <returns>The specified claims principal with its claims as filtered by the allowed claim types.</returns>
        public virtual IClaimsPrincipal FilterClaims(IClaimsPrincipal claimsPrincipal)
        {
            // With no allowed claim types configured, or an empty list, the claim filter is null
            // rather than an empty sequence, so the factory receives null instead of a filter that
            // removes every claim.
            var claims = AllowedClaimTypes != null && AllowedClaimTypes.Count > 0 ? claimsPrincipal.Claims.Where(claim => AllowedClaimTypes.Contains(claim.ClaimType)) : null;

            // A new principal is built from the factory; the incoming principal is passed along
            // with the filtered claims rather than having its own claims changed here.
            return ClaimsPrincipalFactory.CreatePrincipal(claimsPrincipal, claims);
        }

        /// <summary>
        /// Gets the verifying token service.
        /// </summary>
        public ITokenService VerifyingTokenService { get; protected set; }

        #endregion Implementation of ITokenValidationService

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenValidationServiceBase"/> class.
        /// </summary>
        /// <param name="tokenValidationSettings">The configuration setting for this token validation service.</param>       
        /// <param name="claimsPrincipalFactory">The claims principal factory.</param>
        /// <param name="tokenManager">The token manager.</param>
        public TokenValidationServiceBase(ITokenValidationServiceSettings tokenValidationSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ITokenManager tokenManager)
        {
            // All three dependencies are checked before any field is assigned, so a failed
            // construction leaves no half-set instance behind.
            if (claimsPrincipalFactory == null)
            {
                throw new ArgumentNullException("claimsPrincipalFactory");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            if (tokenValidationSettings == null)
            {
                throw new ArgumentNullException("tokenValidationSettings");
            }

            this.Id = tokenValidationSettings.Id;

            this.ClaimsPrincipalFactory = claimsPrincipalFactory;

            // The settings list is stored by reference, so later changes to it in the settings
            // object are seen by FilterClaims.
            this.AllowedClaimTypes = tokenValidationSettings.AllowedClaimTypes;

            // Check to verify that the TokenManager object contains a token service that corresponds to the verifyingTokenServiceId configuration setting
            // Since the _tokenManager is created from the same configuration then a check against the service id is required
            if (String.IsNullOrEmpty(tokenValidationSettings.VerifyingTokenServiceId) || !tokenManager.Services.ContainsKey(tokenValidationSettings.VerifyingTokenServiceId))
            {
                // An empty or unknown verifying service id fails at construction with a
                // configuration error rather than on the first request; the message shows the id
                // as configured, which may be null.
                throw new ConfigurationErrorsException(String.Format(Resources.TokenValidationVerifyingServiceIdInvalidFormat, tokenValidationSettings.VerifyingTokenServiceId));
            }

            // This lookup is safe only because the ContainsKey check above throws for any id the
            // token manager does not hold.
            this.VerifyingTokenService = tokenManager.Services[tokenValidationSettings.VerifyingTokenServiceId];
        }

        #endregion Constructor
    }
}
