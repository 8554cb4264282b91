namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;

    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using static Obrotro.DeliveryServices.Security.Diagnostics.Trace;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Properties;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    public partial class TokenServiceBase : ITokenService
    {
        /// <summary>
        /// Only id is validated; the other collections and the factory may be null and are stored
        /// as given.
        /// </summary>
        public TokenServiceBase(string id, string displayName, IRelyingParties relyingParties, ITrustedIssuers trustedIssuers, ICollection<Uri> allowedAudiences, IClaimsPrincipalFactory claimsFactory)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            this.Id = id;
            this.DisplayName = displayName;
            this.RelyingParties = relyingParties;
            this.TrustedIssuers = trustedIssuers;
            this.ClaimsPrincipalFactory = claimsFactory;
            this.AllowedAudiences = allowedAudiences;
        }

        /// <summary>
        /// Gets the identifier for this token service.
        /// </summary>
        public string Id { get; protected set; }

        /// <summary>
        /// Gets the display name for this token service.
        /// </summary>
        public string DisplayName { get; protected set; }

        /// <summary>
        /// Gets the collection of relying parties for this token service.
        /// </summary>
        public IRelyingParties RelyingParties { get; protected set; }

        /// <summary>
        /// Gets the collection of trusted issuers for this token service.
        /// </summary>
        public ITrustedIssuers TrustedIssuers { get; protected set; }

        /// <summary>
        /// Gets the collection of audience services for this token service.
        /// </summary>
        public ICollection<Uri> AllowedAudiences { get; protected set; }

        /// <summary>
        /// Gets the associated principal factory class for this token service.
        /// </summary>
        public IClaimsPrincipalFactory ClaimsPrincipalFactory { get; protected set; }

        /// <summary>
        /// Issues a security token to the service for itself.
        /// </summary>
        /// <param name="principal">Claims principal.</param>
        /// <param name="tokenRequest">Request for a security token.</param>
        /// <returns>A security token.</returns>
        public virtual IToken TokenForSelf(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            if (tokenRequest == null)
            {
                throw new ArgumentNullException("tokenRequest");
            }

            // An empty ServiceId is accepted and replaced with this service's id. A different id,
            // compared without regard to case, is rejected.
            if (!string.IsNullOrEmpty(tokenRequest.ServiceId) &&
                string.Compare(tokenRequest.ServiceId, this.Id, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                Tracer.WriteError("TokenforSelf() Request was for service: {0}. Should have been: {1}", string.IsNullOrEmpty(tokenRequest.ServiceId) ? "<Empty>" : tokenRequest.ServiceId, this.Id);
                throw new NotForServiceException();
            }

            // This changes the caller's request object before passing it on.
            tokenRequest.ServiceId = this.Id;
            return this.TokenForService(principal, tokenRequest);
        }

        /// <summary>
        /// Verifies the service url against a set of allowed audiences for the token service
        /// </summary>
        /// <param name="serviceUrl">Service url to verify.</param>
        public void VerifyAudience(Uri serviceUrl)
        {
            if (null == serviceUrl)
            {
                throw new ArgumentNullException("serviceUrl");
            }

            // A null or empty audience list is treated as a configuration error, not as permission
            // for any audience.
            if (null == this.AllowedAudiences || this.AllowedAudiences.Count == 0)
            {
                Tracer.WriteError("[VerifyAudience] The audience restriction list is empty");
                throw new ConfigurationErrorsException(Resources.AudienceRestrictionListEmpty);
            }

            foreach (var allowedAudience in this.AllowedAudiences)
            {
                // Check the scheme and authority (host:port) only.
                if (string.Compare(allowedAudience.Scheme, serviceUrl.Scheme, StringComparison.CurrentCultureIgnoreCase) == 0 &&
                    string.Compare(allowedAudience.Authority, serviceUrl.Authority, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return;
                }
            }

            Tracer.WriteError("{0} is not an allowed audience for token service: {1}", serviceUrl, this.Id);
            throw new InvalidAudienceException(string.Format(Resources.InvalidAudienceFormat, serviceUrl, this.Id));
        }

        /// <summary>
        /// Returns the requested span capped at the relying party's maximum, or unchanged when
        /// there is no relying party. Example: 3 hours with a maximum of 1 hour returns 1 hour.
        /// </summary>
        protected static TimeSpan LimitExpiry(IRelyingParty relyingParty, TimeSpan requested)
        {
            if (relyingParty == null)
            {
                return requested;
            }

            return requested <= relyingParty.MaxTokenLifetime ? requested : relyingParty.MaxTokenLifetime;
        }
    }
}
