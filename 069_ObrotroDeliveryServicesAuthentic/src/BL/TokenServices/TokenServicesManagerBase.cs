/*
 * Issues, destroys and refreshes tokens through one token service, chosen from configuration at
 * construction. RequestToken and RefreshToken check their input, trace it with the token value
 * hidden, and hand the work to that service. They return its response as is. DestroyToken
 * deserializes the token itself and checks that the same service issued it. It then runs every
 * registered IDestroyTokenAction and condenses their outcomes into a status string. Detail traces
 * are written only when verbose tracing is on.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices;
using Obrotro.DeliveryServices.Authentication.Services.Properties;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices
{
    public class TokenServicesManagerBase : ITokenServicesManager
    {
        /// <summary>
        /// Values reach callers through ToString, so the member names themselves, such as
        /// nothingToDestroy, are the status strings in DestroyTokenResponse; renaming one changes
        /// the response.
        /// </summary>
        public enum DestroyTokenStatus
        {
            nothingToDestroy,
            partiallyDestroyed,
            destroyed,
            failed
        }

        private readonly Tracer Tracer;

        public TokenServicesManagerBase(ITokenServicesSettings tokenServicesSettings, ITokenManager tokenManager)
        {
            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            if (tokenServicesSettings == null)
            {
                throw new ArgumentNullException("tokenServicesSettings");
            }

            Tracer = AuthTracer.Tracer;

            // A missing or unknown token service id is a configuration error raised at
            // construction, before TokenService is set.
            if (string.IsNullOrEmpty(tokenServicesSettings.TokenServiceId) || !tokenManager.Services.ContainsKey(tokenServicesSettings.TokenServiceId))
            {
                Tracer.WriteError("TokenServicesManagerBase: The token service id: {0} is not valid", tokenServicesSettings.TokenServiceId);
                throw new ConfigurationErrorsException(string.Format(Resources.TokenServiceIdInvalid, tokenServicesSettings.TokenServiceId));
            }

            TokenService = tokenManager.Services[tokenServicesSettings.TokenServiceId];
        }

        public virtual ITokenService TokenService { get; private set; }

        public virtual RequestTokenResponse RequestToken(RequestToken requestToken, IToken authenticationToken)
        {
            if (requestToken == null)
            {
                throw new ArgumentNullException("requestToken");
            }

            if (authenticationToken == null)
            {
                throw new ArgumentNullException("authenticationToken");
            }

            // The request's lifetime is trimmed against the authentication token's expiry before
            // it is traced and passed on, so both the trace and the service see the adjusted
            // lifetime.
            requestToken.TrimRequestLifetime(authenticationToken.Expiry);

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[TokenServicesManagerBase.RequestToken] Incoming RequestToken:");
                Tracer.WriteVerbose("\tServiceId: {0}", requestToken.ServiceId);
                Tracer.WriteVerbose("\tServiceUrl: {0}", requestToken.ServiceUrl);
                Tracer.WriteVerbose("\tRequestedLifetime: {0}", requestToken.RequestedLifetime);
                Tracer.WriteVerbose("\tRequestTokenTemplate: {0}", requestToken.RequestTokenTemplate);
            }

            // The principal comes from the authentication token; a null result is returned to the
            // caller unchanged and only skips the trace below.
            var response = TokenService.TokenRequest(authenticationToken.Principal, requestToken);

            if (response != null && Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[TokenServicesManagerBase.RequestToken] {0} RequestTokenResponse generated:", response.IsValid ? "Valid" : "Invalid");
                Tracer.WriteVerbose("\tServiceId: {0}", response.ServiceId);
                Tracer.WriteVerbose("\tTokenTemplate: {0}", response.TokenTemplate);
                Tracer.WriteVerbose("\tIssued: {0}", response.Issued);
                Tracer.WriteVerbose("\tExpiry: {0}", response.Expiry);
                Tracer.WriteVerbose("\tLifetime: {0}", response.Lifetime);
                // The token value itself is not written; the trace shows only whether one is
                // present.
                Tracer.WriteVerbose("\tToken: {0}", string.IsNullOrEmpty(response.Token) ? "<none>" : "<redacted>");
            }

            return response;
        }

        public virtual DestroyTokenResponse DestroyToken(DestroyToken destroyToken)
        {
            if (destroyToken == null)
            {
                throw new ArgumentNullException("destroyToken");
            }

            if (string.IsNullOrEmpty(destroyToken.Token))
            {
                Tracer.WriteWarning("[TokenServicesManagerBase.DestroyToken] No Token in DestroyToken request.");
                throw new ArgumentOutOfRangeException("destroyToken");
            }

            // Status starts as nothingToDestroy, so the early return for an expired token already
            // carries it.
            var response = new DestroyTokenResponse
                               {
                                   Status = DestroyTokenStatus.nothingToDestroy.ToString()
                               };

            IToken token;

            try
            {
                // An expired token is not an error: it returns nothingToDestroy without running
                // any action. That catch must precede the general one. Any other deserialization
                // failure becomes ArgumentOutOfRangeException, with the original exception as its
                // inner exception.
                token = TokenService.Deserialize(destroyToken.Token);
            }
            catch (ExpiredException)
            {
                Tracer.WriteInformation("[TokenServicesManagerBase.DestroyToken] Token in DestroyToken request has expired...nothing to destroy");
                return response;
            }
            catch (Exception ex)
            {
                Tracer.WriteWarning("[TokenServicesManagerBase.DestroyToken] Token in DestroyToken request could not be deserialized: {0}", ex);
                throw new ArgumentOutOfRangeException("destroyToken", ex);
            }

            if (token == null)
            {
                Tracer.WriteWarning("[TokenServicesManagerBase.DestroyToken] Token in DestroyToken request could not be deserialized.");
                throw new ArgumentOutOfRangeException("destroyToken");
            }

            // Issuer ids are compared ignoring case; a token from another service is refused
            // before any destroy action runs.
            if (string.Compare(token.Issuer.Id, TokenService.Id, true) != 0)
            {
                Tracer.WriteError("[TokenServicesManagerBase.DestroyToken] DestroyToken was issued by: {0} and cannot be destroyed by: {1}", token.Issuer.Id, TokenService.Id);
                throw new NotForServiceException();
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[TokenServicesManagerBase.DestroyToken] DestroyToken:");
                Tracer.WriteVerbose("\tToken: {0}", "<redacted>");
            }

            var successes = 0;
            var failures = 0;

            // Every registered action runs in turn; an exception in one is counted and traced but
            // does not stop the rest, and an action returning false counts as neither success nor
            // failure.
            foreach (var action in ServiceLocation.GetAllInstances<IDestroyTokenAction>())
            {
                try
                {
                    if (action.DestroyToken(token))
                    {
                        successes++;
                    }
                }
                catch (Exception ex)
                {
                    failures++;
                    Tracer.WriteError("[TokenServicesManagerBase.DestroyToken] Action: {0} failed with exeception\r\n: {1}", action.GetType().FullName, ex);
                }
            }

            // Two successes and one failure give partiallyDestroyed, successes alone give
            // destroyed, and failures alone give failed. When no action returns true or throws,
            // including when there are no actions, the status stays nothingToDestroy.
            response.Status = (successes > 0 ? (failures > 0 ? DestroyTokenStatus.partiallyDestroyed : DestroyTokenStatus.destroyed) : (failures > 0 ? DestroyTokenStatus.failed : DestroyTokenStatus.nothingToDestroy)).ToString();

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[TokenServicesManagerBase.DestroyTokenAction] Valid DestroyTokenResponse generated:");
                Tracer.WriteVerbose("\tStatus: {0}", response.Status);
            }

            return response;
        }

        /// <summary>
        /// Passes the serialized token straight to the token service's RefreshTokenRequest, without
        /// deserializing it or comparing its issuer as DestroyToken does.
        /// </summary>
        public virtual RequestTokenResponse RefreshToken(RefreshToken refreshToken)
        {
            if (refreshToken == null)
            {
                throw new ArgumentNullException("refreshToken");
            }

            if (string.IsNullOrEmpty(refreshToken.Token))
            {
                Tracer.WriteWarning("[TokenServicesManagerBase.RefreshToken] No Token in RefreshToken request");
                throw new ArgumentOutOfRangeException("refreshToken");
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[AuthServiceController.GetRefreshTokenActionResult] RefreshToken:");
                Tracer.WriteVerbose("\tToken: {0}", "<redacted>");
                Tracer.WriteVerbose("\tRequestedLifetime: {0}", refreshToken.RequestedLifetime);
            }

            var response = TokenService.RefreshTokenRequest(refreshToken);

            if (response != null && Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[TokenServicesManagerBase.RefreshTokenAction] {0} RequestTokenResponse generated:", response.IsValid ? "Valid" : "Invalid");
                Tracer.WriteVerbose("\tServiceId: {0}", response.ServiceId);
                Tracer.WriteVerbose("\tTokenTemplate: {0}", response.TokenTemplate);
                Tracer.WriteVerbose("\tIssued: {0}", response.Issued);
                Tracer.WriteVerbose("\tExpiry: {0}", response.Expiry);
                Tracer.WriteVerbose("\tLifetime: {0}", response.Lifetime);
                Tracer.WriteVerbose("\tToken: {0}", string.IsNullOrEmpty(response.Token) ? "<none>" : "<redacted>");
            }

            return response;
        }
    }
}
