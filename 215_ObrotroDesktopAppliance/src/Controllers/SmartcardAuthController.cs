/*
 * Runs the smartcard sign-in page. Login builds a token manager, refreshes the session's resource
 * list, prepares the federation authenticator from the challenge held on the session's
 * AuthManager, issues a token for the current Windows user and passes it to the authenticator. The
 * order matters: InitialiseFederateAuthenticator reads the AuthChallenge that resource enumeration
 * may store, and GenerateToken reads the realm and first location that the authenticator setup has
 * already used. Any failure in that chain is caught in Login, logged under a reason chosen by
 * exception type, and turned into a generic error message. The view is rendered in both cases.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Security.Principal;
using Obrotro.DesktopAppliance.Exceptions;
using Obrotro.DesktopAppliance.Logging;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories;
using Obrotro.DeliveryServicesClients.Authentication;
using Obrotro.DeliveryServicesClients.Authentication.MireTor;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.Proxy.Filters;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServices.Security.Certificates.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DesktopAppliance.Models;


namespace Obrotro.DesktopAppliance.Controllers
{
    public class SmartcardAuthController : DaControllerBase
    {
        /// <summary>
        /// Static, so one trace source serves every request handled by this controller.
        /// </summary>
        private static readonly TraceSource TraceSource = new TraceSource("Obrotro.DesktopAppliance.Authentication");
        private static readonly DesktopApplianceLogger Logger = new DesktopApplianceLogger(TraceSource);

        public System.Web.Mvc.ActionResult Login()
        {
            try
            {
                // The view gets this flag as the text "true" or "false". It is set before anything
                // can fail, so the error path carries it too.
                ViewData["MultiDesktop"] = ConfigLoader.Configuration.GetConfiguration().Resources.ShowMultiDesktop ? "true" : "false";

                //Initialise Token Manager
                var tokenManager = GetTokenManager();

                // Called for its side effects. It fills the session's resource and icon caches.
                // When the resources service answers with a challenge, it stores that challenge as
                // the AuthManager's AuthChallenge, and InitialiseFederateAuthenticator throws
                // NullChallengeException without one.
                DaSessionState.ResourcesEnumerator.GetResources();

                //Initialise the Federate Authenticator

                var authenticator = this.InitialiseFederateAuthenticator();
                // Only the first service in the token manager is used. ElementAt(0) throws when
                // there is none, and Login then takes its general failure branch.
                var tokenResponse = this.GenerateToken(tokenManager.Services.ElementAt(0).Value);

                AuthenticateInternal(authenticator, tokenResponse);

                ViewData["Success"] = "true";
            }
            catch (Exception ex)
            {
                // The request URL is attached to the exception's Data so it travels with the
                // exception into the logging calls below. This is skipped when there is no request
                // or URL.
                if((Request != null) && (Request.Url != null))
                {
                    ex.Data["AuthenticationControllerRequestUrl"] = Request.Url.ToString() ;
                }

                string reason;

                // The first matching type decides the reason text and the logger call. An
                // InvalidPrimaryTokenException keeps its own message, which already holds the
                // challenge reason; the other known types get fixed text.
                if (ex is WebException)
                {
                    reason = "A WebException occurred... See log for more details.";
                    Logger.LogNetworkFailureDuringAuthentication(ex as WebException);
                }
                else if (ex is InvalidPrimaryTokenException)
                {
                    reason = ex.Message;
                    Logger.LogInvalidPrimaryToken(ex);
                }
                else if (ex is ProtocolNotAvailableException)
                {
                    reason = "A required auth protocol is unavailable... See log for more details.";
                    Logger.LogFederatedProtocolNotAvailable(ex as ProtocolNotAvailableException);
                }
                else if (ex is NullChallengeException)
                {
                    reason = "A null challenge was received during protocol enumeration... See log for more details.";
                    Logger.LogNullChallengeDuringProtocolEnumeration(ex as NullChallengeException);
                }
                else if (ex is RequestTokenResponseException)
                {
                    reason = "A badly formed or invalid token string was received ... See log for more details.";
                    Logger.LogUnexpectedResponseDuringAuthentication(ex);
                }
                else if (ex is UnexpectedResponseContentTypeException)
                {
                    reason = "An unknown response type was received during federated authentication... See log for more details.";
                    Logger.LogUnexpectedResponseDuringAuthentication(ex);
                }
                else
                {
                    // The fallback reason embeds the whole exception text, stack trace included,
                    // in the trace line.
                    reason = "Unhandled exception occurred: " + ex;
                    Logger.LogGeneralFailureDuringAuthentication(ex);
                }

                // Flushed at once so the failure line is written out rather than left in a
                // listener buffer.
                TraceSource.TraceEvent(TraceEventType.Error, 0, SessionId + " - Auth failure due to: " + reason);
                TraceSource.Flush();

                // Whatever the cause, the user sees the same general error text; the specific
                // reason goes only to the trace.
                ViewData["Message"] = GetEncodedMessage("GeneralAuthenticationError");
                ViewData["Success"] = "false";
            }

            return View();
        }

        /// <summary>
        /// Only Succeeded returns normally. InvalidPrimaryToken and any other result state throw,
        /// and Login then reports failure.
        /// </summary>
        private void AuthenticateInternal(IMireTorAuthenticator authenticator, RequestTokenResponse tokenResponse)
        {
            MireTorAuthResult result = authenticator.Authenticate(tokenResponse);

            switch (result.State)
            {
                case MireTorAuthResultState.Succeeded:

                    // We have a valid token, so inform WebReceiver that this user is successfully authenticated.
                    AuthCookie.Set(HttpContext);

                    // Check if the new primary token is valid
                    AuthManager am = DaSessionState.AuthManager;
                    // The token from federated authentication becomes the session's primary token.
                    // Requesting a token for the resources service with it is the check: a
                    // returned challenge means it was rejected, and its reason is carried into the
                    // exception message.
                    am.PrimaryToken = result.RequestTokenResponse;
                    ObneZoChallenge challenge;
                    am.RequestToken(DaSessionState.ResourcesServiceUrl, out challenge);
                    if (challenge != null)
                    {
                        throw new InvalidPrimaryTokenException(challenge.Reason);
                    }
                    break;

                case MireTorAuthResultState.InvalidPrimaryToken:
                    // The challenge reason ends up in the exception message. For example, reason
                    // "expired" gives "The primary token is invalid (expired)".
                    throw new InvalidPrimaryTokenException(result.Challenge.Reason);

                default:
                    // Any other state reaches Login's general failure branch, with the state name
                    // in the logged text.
                    throw new InvalidOperationException("Federated authentication did not succeed: " + result.State);
            }
        }

        /// <summary>
        /// Prepares the federation authenticator from the challenge stored in the session. It
        /// throws if there is no challenge or the server does not offer "MireTor".
        /// </summary>
        private IMireTorAuthenticator InitialiseFederateAuthenticator()
        {
            AuthManager am = DaSessionState.AuthManager;
            ObneZoChallenge challenge = am.AuthChallenge;

            // Without a challenge there is no location to initialise from; Login maps this
            // exception to the null challenge reason.
            if (challenge == null)
            {
                throw new NullChallengeException();
            }

            // The challenge's first location initialises the token manager and is later passed to
            // the authenticator as well. Indexing throws when the list has no entry.
            am.TokenManager.Initialise(challenge.Locations[0]);

            var config = ConfigLoader.Configuration.GetConfiguration();

            TimeSpan tokenLifeTime = config.Authentication.TokenLifeTime;

            var pe = am.ProtocolEnumerator;

            // The configured token lifetime is given for both lifetime arguments. The service's
            // protocol list is then fetched before FindProtocol is called.
            pe.Initialise(challenge, tokenLifeTime, tokenLifeTime, null);
            pe.GetProtocolListForService();

            RequestTokenChoice fedRsaChoice = am.ProtocolEnumerator.FindProtocol("MireTor");
            // An entry without a location counts as missing, because that location is the first
            // token request parameter set below.
            if (fedRsaChoice == null || string.IsNullOrEmpty(fedRsaChoice.Location))
            {
                throw new ProtocolNotAvailableException("MireTor");
            }


            // The authenticator is created once per AuthManager and reused on later logins. Its
            // request parameters are set again on every call below.
            if (am.MireTorAuthenticator == null)
            {
                am.MireTorAuthenticator =
                    new MireTorAuthenticatorFactory().GetInstance();
            }

            var authenticator = am.MireTorAuthenticator;
            authenticator.SetTokenRequestParameters(fedRsaChoice.Location,
                                                    pe.TokenForServiceChallenge.Realm,
                                                    am.AuthChallenge.Locations[0],
                                                    tokenLifeTime);

            return authenticator;
        }

        private static ITokenManager GetTokenManager()
        {
            // Everything here is built anew on each Login from configuration parsers. A
            // certificate manager over a new certificate store and the cryptographic settings, the
            // token manager settings and a claims principal factory are combined by
            // Saml11TokenManagerFactory.
            ICertificateStore certificateStore = new CertificateStoreBase();
            var cryptographicSettings = new CryptographicSettingsConfigurationParser().CreateCryptographicSettings();
            var certificateManager =
                    new CertificateManagerConfigurationParser(certificateStore, cryptographicSettings).
                            CreateCertificateManager();
            var tokenManagerSettings = new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings();
            var claimsPrincipalFactory = new ClaimsPrincipalFactoryBase();
            var tokenManagerFactory = new Saml11TokenManagerFactory(tokenManagerSettings, claimsPrincipalFactory,
                                                                         certificateManager);
            var tokenManager = tokenManagerFactory.CreateTokenManager();
            return tokenManager;
        }

        protected RequestTokenResponse GenerateToken(ITokenService service)
        {
            // The cast yields null when the user is not signed in with a Windows identity. The
            // next line then throws, which Login reports as a general failure.
            var identity = User.Identity as WindowsIdentity;

            var userSid = identity.User.Value;

            // A null group list becomes an empty array, so the claim below always receives an
            // array.
            var groups = identity.Groups != null ?
                identity.Groups.Select(sid => sid.Value).ToArray() : new string[0];

            // Two claims describe the caller: one with the user SID and group SIDs, one built from
            // the request's client certificate. service.Id is passed for both id arguments.
            var claims = new List<Claim>()
                             {
                                 SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, service.Id,
                                                                                      service.Id, userSid, groups),
                                 HasClientCertificateClaim.CreateHasClientCertificateClaim(null, service.Id, service.Id,
                                                                                           Request.ClientCertificate)
                             };

            // A new identity is built from the Windows identity's name and authentication type,
            // and the service's own factory binds it to the claims.
            IIdentity identityRight = new IdentityBase(identity.Name, identity.AuthenticationType, true);
            IClaimsPrincipal principal = service.ClaimsPrincipalFactory.CreatePrincipal(identityRight, claims);

            TimeSpan tokenLifeTime = ConfigLoader.Configuration.GetConfiguration().Authentication.TokenLifeTime;

            AuthManager am = DaSessionState.AuthManager;

            // RequestedLifetime is the TimeSpan's text form, so a lifetime of eight hours is sent
            // as "08:00:00". ServiceId and ServiceUrl repeat the realm and first location used
            // when the authenticator was set up.
            var desiredAssertion =
                new RequestToken()
                {
                    RequestedLifetime = tokenLifeTime.ToString(),
                    ServiceId = am.ProtocolEnumerator.TokenForServiceChallenge.Realm,
                    ServiceUrl = am.AuthChallenge.Locations[0],
                    RequestTokenTemplate = string.Empty
                };

            // The service issues a token for that principal and request. It is wrapped as the
            // RequestTokenResponse that Login passes to the authenticator.
            IToken token = service.TokenForService(principal, desiredAssertion);

            return RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(token);
        }
    }
}
