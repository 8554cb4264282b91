using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.CoreUtilities;

using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Properties;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers;

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    /// <summary>
    /// Represents a SAML 1.1 token service. This service can be used to issue tokens (e.g. to clients) or
    /// to validate tokens (e.g. by web services).
    /// </summary>
    public class TokenService : TokenServiceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TokenService"/> class.
        /// </summary>
        /// <param name="id">The SAML issuer identifier to use for this service.</param>
        /// <param name="displayName">The display name of the service.</param>
        /// <param name="relyingParties">The dictionary containing the registered relying parties.</param>
        /// <param name="trustedIssuers">The dictionary containing the trusted token issuers.</param>
        /// <param name="allowedAudiences">The allowed audience URI's.</param>
        /// <param name="claimsFactory">The claims principal factory to use.</param>
        public TokenService(
            string id, string displayName, IRelyingParties relyingParties, ITrustedIssuers trustedIssuers, ICollection<Uri> allowedAudiences, IClaimsPrincipalFactory claimsFactory)
            : base(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsFactory)
        {
        }

        /// <summary>
        /// Issues a token based on the given request.
        /// </summary>
        /// <param name="principal">The principal the token should be issued for.</param>
        /// <param name="tokenRequest">The token request.</param>
        /// <returns>The issued token.</returns>
        /// <exception cref="RequestTokenException">Thrown if the token request is invalid.</exception>
        public override IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            if (tokenRequest == null)
            {
                throw new ArgumentNullException("tokenRequest");
            }

            // The request is checked before any relying-party lookup, and the error details are
            // traced only when error tracing is enabled.
            if (tokenRequest.IsValid == false)
            {
                if (Saml11Tracer.Tracer.TraceError)
                {
                    Saml11Tracer.Tracer.WriteError(@"[TokenForService] Invalid token request");
                    Saml11Tracer.Tracer.WriteError("\tService Id: {0}", tokenRequest.ServiceId);
                    Saml11Tracer.Tracer.WriteError("\tService Url (Audience): {0}", tokenRequest.ServiceUrl);
                    Saml11Tracer.Tracer.WriteError("\tRequested Lifetime: {0}", tokenRequest.RequestedLifetime);
                    Saml11Tracer.Tracer.WriteError("\tToken template: {0}", tokenRequest.RequestTokenTemplate);
                }

                throw new RequestTokenException();
            }

            IToken token;

            // A missing relying-party dictionary is treated the same as an unknown service id, and
            // both raise RelyingPartyNotFoundException.
            if (this.RelyingParties != null &&
                this.RelyingParties.ContainsKey(tokenRequest.ServiceId))
            {
                IRelyingParty relyingParty = this.RelyingParties[tokenRequest.ServiceId];

                // An empty requested lifetime falls back to the service default; any other value
                // must parse as a TimeSpan, or TimeSpan.Parse throws.
                TimeSpan expireSpan = string.IsNullOrEmpty(tokenRequest.RequestedLifetime)
                                          ? relyingParty.DefaultTokenLifetime
                                          : TimeSpan.Parse(tokenRequest.RequestedLifetime);

                // The requested span is capped by the relying party's rules before the expiry is
                // computed.
                expireSpan = LimitExpiry(
                    relyingParty,
                    expireSpan);

                // The expiry is an absolute UTC instant of now plus the span; the issuer is passed
                // as null.
                token = new Token(
                    Id,
                    principal,
                    SystemTime.Now.ToUniversalTime() + expireSpan,
                    tokenRequest.ServiceUrl,
                    tokenRequest.RequestTokenTemplate,
                    relyingParty,
                    null);
            }
            else
            {
                Saml11Tracer.Tracer.WriteError("Relying Party: {0} not found for service: {1}", tokenRequest.ServiceId, Id);
                throw new RelyingPartyNotFoundException(Saml11Localiser.RelyingPartyNotFound(tokenRequest.ServiceId, Id));
            }

            return token;
        }

        /// <summary>
        /// Issues a token based on the given request.
        /// </summary>
        /// <param name="principal">The principal the token should be issued for.</param>
        /// <param name="tokenRequest">The token request.</param>
        /// <returns>The issued token.</returns>
        /// <exception cref="RequestTokenException">Thrown if the token request is invalid.</exception>
        public override RequestTokenResponse TokenRequest(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            IToken token = TokenForService(principal, tokenRequest);

            if (token == null)
            {
                return null;
            }

            return RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(token);
        }

        /// <summary>
        /// Performs a token refresh by validating an existing token and re-issuing it.
        /// </summary>
        /// <param name="token">The token to refresh.</param>
        /// <param name="lifetime">The time span specifying the lifetime of the token to be issued.
        /// The actual expiry of the refreshed token will be the minimum of the current time plus
        /// this lifetime and the start of the existing token plus the maximum token lifetime of the
        /// relying party.</param>
        /// <returns>The issued token.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the token is null.</exception>
        /// <exception cref="ArgumentException">Thrown if the token does not contain a claims principal.
        /// Or the token is invalid.</exception>
        /// <exception cref="RelyingPartyNotFoundException">Thrown if the token has no relying party.</exception>
        public override IToken TokenRefresh(IToken token, TimeSpan lifetime)
        {
            // The checks run in order: null token, then missing principal, then validity, then
            // missing relying party.
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            if (token.Principal == null)
            {
                Saml11Tracer.Tracer.WriteError(@"[Saml11.TokenService.TokenRefresh] The specified token does not contain a claims principal.");
                throw new ArgumentException(Resources.TokenWithNoPrincipal, "token");
            }

            if (token.IsValid() == false)
            {
                Saml11Tracer.Tracer.WriteError(@"[Saml11.TokenService.TokenRefresh] The specified token is invalid.");
                throw new ArgumentException(Resources.TokenInvalid, "token");
            }

            IToken refreshedToken = null;

            if (token.RelyingParty == null)
            {
                Saml11Tracer.Tracer.WriteError(@"[Saml11.TokenService.TokenRefresh] The specified token does not have a Relying Party.");
                throw new RelyingPartyNotFoundException();
            }

            // With no claims principal factory the method returns null instead of throwing, and
            // callers pass that null on.
            if (this.ClaimsPrincipalFactory != null)
            {
                // A zero lifetime means none was requested, so the relying party's default
                // lifetime is used.
                lifetime = lifetime == default(TimeSpan) ? token.RelyingParty.DefaultTokenLifetime : lifetime;

                var instantStart = token.Start;
                // The cap is measured from the original start, so repeated refreshes cannot run
                // past it. For example, with a start of 10:00, a maximum of 8h and now+1h equal to
                // 17:30, the expiry is 17:30; at now+1h of 18:30 it is 18:00.
                var instantMax = instantStart + token.RelyingParty.MaxTokenLifetime;
                var instantRequestedStop = SystemTime.Now.ToUniversalTime() + lifetime;
                var instantStop = instantRequestedStop > instantMax ? instantMax : instantRequestedStop;

                List<Claim> refreshClaims = null;

                // With no claims, refreshClaims stays null and the factory gets null rather than
                // an empty list.
                if (token.Principal.Claims != null && token.Principal.Claims.Count > 0)
                {
                    refreshClaims = new List<Claim>(token.Principal.Claims.Count);

                    // Only the first hasPassword claim is considered if there are several.
                    var hasPasswordClaim = Claim
                        .FindClaims(token.Principal.Claims, "uri:obrotro.deliveryservices.claim.hasPassword")
                        .FirstOrDefault();

                    // The password claim is reissued only when it would expire before the new
                    // token does; otherwise it is copied as it is, with its old expiry.
                    if (hasPasswordClaim != null && (HasPasswordClaim.GetExpiry(hasPasswordClaim).ToUniversalTime() < instantStop))
                    {
                        // Every other claim is re-stamped with this service as issuer, and the
                        // original issuer is kept.
                        refreshClaims = token.Principal.Claims
                            .Where(claim => !HasPasswordClaim.IsHasPasswordClaim(claim))
                            .Select(claim => new Claim(null, claim.ClaimType, claim.Value, claim.ValueType, Id, claim.OriginalIssuer, claim.Properties))
                            .ToList();

                        // The new password claim's lifetime runs until the token's new expiry.
                        refreshClaims.Add(HasPasswordClaim.CreateHasPasswordClaim(hasPasswordClaim.Subject,
                                                                                  Id,
                                                                                  hasPasswordClaim.OriginalIssuer,
                                                                                  HasPasswordClaim.GetPassword(hasPasswordClaim),
                                                                                  instantStop - SystemTime.Now.ToUniversalTime()));
                    }
                    else
                    {
                        // This is the same re-stamping of every claim without special handling, so
                        // the issuer becomes this service here too.
                        refreshClaims.AddRange(token.Principal.Claims.Select(claim => new Claim(null, claim.ClaimType, claim.Value, claim.ValueType, Id, claim.OriginalIssuer, claim.Properties)));
                    }
                }

                IClaimsPrincipal refreshPrincipal = this.ClaimsPrincipalFactory.CreatePrincipal(token.Principal, refreshClaims);

                // The original start is kept, so the token's age keeps counting against the
                // relying party's maximum lifetime.
                refreshedToken = new Token(
                    Id,
                    refreshPrincipal,
                    instantStart,
                    instantStop,
                    token.ServiceUrl,
                    token.RequiredTokenTemplate,
                    token.RelyingParty,
                    null);
            }

            return refreshedToken;
        }

        /// <summary>
        /// Processes a token in RequestToken form and implements a refresh algorithm using the current STS.
        /// </summary>
        /// <param name="refreshRequest">The refresh request, this should hold an RequestToken.</param>
        /// <returns>A RequestTokenResponse holding the resulting token.</returns>
        public override RequestTokenResponse RefreshTokenRequest(RefreshToken refreshRequest)
        {
            if (refreshRequest == null)
            {
                throw new ArgumentNullException("refreshRequest");
            }

            if (refreshRequest.IsValid == false)
            {
                if (Saml11Tracer.Tracer.TraceError)
                {
                    Saml11Tracer.Tracer.WriteError(@"[TokenForService] Invalid token refresh request");
                    Saml11Tracer.Tracer.WriteError("\tRequested Lifetime: {0}", refreshRequest.RequestedLifetime);
                }

                throw new RefreshTokenException();
            }

            // An invalid or expired token deserializes to null, and the method then returns null
            // rather than throwing.
            IToken serviceToken = Deserialize(refreshRequest.Token);

            if (serviceToken != null)
            {
                // A missing lifetime is passed as a zero TimeSpan, which TokenRefresh replaces
                // with the relying party's default.
                IToken returnToken = TokenRefresh(
                    serviceToken,
                    !string.IsNullOrEmpty(refreshRequest.RequestedLifetime)
                        ? TimeSpan.Parse(refreshRequest.RequestedLifetime)
                        : default(TimeSpan));

                if (returnToken == null)
                {
                    return null;
                }

                return RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(returnToken);
            }

            return null;
        }

        /// <summary>
        /// Deserializes the specified token.
        /// </summary>
        /// <param name="tokenString">The serialized token.</param>
        /// <returns>The resulting token, or null if it is missing or invalid.</returns>
        public override IToken Deserialize(string tokenString)
        {
            var token = Assertion.ParseSerializedToken(tokenString, this);
            // Tokens that fail the validity or time check are dropped here, so callers only ever
            // get valid tokens or null.
            return token != null && token.IsValid() ? token: null;
        }
    }
}
