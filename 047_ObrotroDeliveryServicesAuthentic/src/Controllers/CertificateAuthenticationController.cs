using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Certificate.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Certificate.Controllers
{
    using Diagnostics;
    using Security.Tokens;

    /// <summary>
    /// An MVC controller that implements the Web API call to obtain Certificate based authentication
    /// </summary>
    [SessionStateNotRequired]
    [OutputCache(Duration = 0 /*seconds*/, VaryByParam = "*", NoStore = true)]
    public class CertificateAuthenticationController : BaseMvcController, IRequestTokenConsumer, IRequestContentTypeHolder
    {
        /// <summary>
        /// The reason for error which is used when setting client certificate
        /// </summary>
        public const string NoClientCertificateReason = "No-Client-Certificate-Present";

        /// <summary>
        /// Authentication method name for logging and diagnostics
        /// </summary>
        public const string AuthenticationMethodName = "Kerberos";

        /// <summary>
        /// Authentication protocol name for logging and diagnostics
        /// </summary>
        public const string AuthenticationProtocolName = "Certificate";

        /// <summary>
        /// The authenticator object used to perform the actual authentication
        /// </summary>
        public IKerberosAuthenticator Authenticator { get; set; }

        /// <summary>
        /// The authentication settings
        /// </summary>
        public AuthenticationSettings AuthenticationSettings { get; set; }

        /// <summary>
        /// Gets or sets the RequestToken.
        /// This is set by the RequestTokenConsumerAttribute after any validation of the token
        /// if the submitted token passes any necessary tests
        /// </summary>
        public RequestToken RequestToken { get; set; }

        /// <summary>
        /// The token signer object used to issue tokens
        /// </summary>
        public ITokenService TokenIssuingService { get; set; }

        /// <summary>
        /// Gets or sets the content type that was actually found in the HTTP Request.
        /// This is set elsewhere, by the AcceptReqestContentTypesAttribute filter
        /// </summary>
        public string RequestContentType { get; set; }

        /// <summary>
        /// Constructor that initializes dependent objects.
        /// </summary>
        public CertificateAuthenticationController()
        {
            // The protocol choices manager is optional; when it is absent TokenIssuingService
            // stays null and Authenticate answers 500 rather than failing here.
            var protocolsManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (protocolsManager != null)
            {
                TokenIssuingService = protocolsManager.IssuingTokenService;
            }
            // Unlike the other lookups this uses GetInstance, so the authenticator is treated as
            // required for the controller to be built.
            Authenticator = ServiceLocation.GetInstance<IKerberosAuthenticator>();
            AuthenticationSettings = ServiceLocation.GetInstanceOrDefault<AuthenticationSettings>();
        }

        /// <summary>
        /// This is the main (only) action method. We expect that it will respond to POST requests.
        /// </summary>
        /// <returns>A RequestTokenResponse containing the new user token</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [AcceptResponseContentTypes("application/vnd.obrotro.requesttokenresponse+xml", ClientMustAcceptAllTypes = true, Order = 2)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 3)]
        [RequestTokenConsumer(Order = 4, UseSession = false)]
        [AcceptRequestContentTypes("application/vnd.obrotro.requesttoken+xml", Order = 1)]
        public ActionResult Authenticate()
        {
            // Checked before anything else so a misconfigured service never authenticates a user
            // it cannot issue a token for.
            if (TokenIssuingService == null)
            {
                return HttpStatus(HttpStatusCode.InternalServerError);
            }

            // Check for the client certificate
            if (this.Request.ClientCertificate == null || !this.Request.ClientCertificate.IsPresent)
            {
                // Forbidden with a named reason lets the client tell a missing certificate apart
                // from a rejected one, which gets Unauthorized below.
                HttpStatusActionResult error = HttpStatus(HttpStatusCode.Forbidden);
                error.ErrorReason = NoClientCertificateReason;
                return error;
            }

            // Authenticate using Kerberos for certificate based authentication
            var result = Authenticator.Authenticate(this.Request.ClientCertificate, null);
            // Logged before the success check so failures are recorded as well as successes.
            LogAuthenticationResult(result);

            if (!result.IsSuccess())
            {
                return HttpStatus(HttpStatusCode.Unauthorized);
            }

            // The response content type matches the one required by the AcceptResponseContentTypes
            // filter on this action.
            return Xml(CreateResponseToken(TokenIssuingService, result.UserInfo), "application/vnd.obrotro.requesttokenresponse+xml");
        }

        private void LogAuthenticationResult(AuthenticationResult result)
        {
            // Logging is skipped entirely with no settings or level None; failures are logged at
            // any other level, successes only at Verbose.
            if (result == null || AuthenticationSettings == null || AuthenticationSettings.LoggingLevel == AuthenticationSettings.LogLevel.None)
            {
                return;
            }
            if (result.IsSuccess())
            {
                if (AuthenticationSettings.LoggingLevel == AuthenticationSettings.LogLevel.Verbose)
                {
                    LogHelper.LogAuthenticationSucceeded(result.UserInfo);
                }
            }
            else
            {
                // Reached only after Authenticate has checked the certificate is not null, so
                // Subject can be read here.
                LogHelper.LogAuthenticationFailed(Request.ClientCertificate.Subject, result);
            }
        }

        /// <summary>
        /// Creates the response token that will be returned when a successful authentication is done.
        /// </summary>
        /// <param name="service">The token signer.</param>
        /// <param name="userInfo">The user info that will be used to create the Response Token.</param>
        /// <returns>An instance of the Request Token response</returns>
        private RequestTokenResponse CreateResponseToken(ITokenService service, UserInfo userInfo)
        {
            // Both arguments are checked so a failed or empty authentication result cannot produce
            // a token.
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            RequestTokenResponse response = RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(GetToken(service, userInfo));
            return response;
        }

        /// <summary>
        /// Issues a new token after validating the credentials is done. This is then sent back to the client
        /// using the response.
        /// </summary>
        /// <param name="service">The token signer.</param>
        /// <param name="userInfo">The user info that will be used to create the Response Token.</param>
        /// <returns>
        /// Refresh token
        /// </returns>
        protected IToken GetToken(ITokenService service, UserInfo userInfo)
        {
            var securityIdentifier = userInfo.UserSecurityIdentifier;
            // Groups are copied to an array once so the identifier claim holds a fixed snapshot.
            var groups = userInfo.Groups.ToArray();
            var claims = new List<Claim>
            {
                SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, service.Id, service.Id, securityIdentifier, groups),
            HasClientCertificateClaim.CreateHasClientCertificateClaim(null, service.Id, service.Id, this.Request.ClientCertificate)
            };

            // The directory claim is optional; when the user name is empty or no factory is
            // registered the token is issued without it.
            var directoryClaim = GetDirectoryClaim(userInfo.Username, service.Id);
            if (directoryClaim != null)
            {
                TraceHelper.Tracer.WriteVerbose("Adding directory claim to Token.");
                claims.Add(directoryClaim);
            }

            // The identity is marked authenticated with the method name "Kerberos" since the
            // certificate was mapped through the Kerberos authenticator.
            var principal = service.ClaimsPrincipalFactory.CreatePrincipal(new IdentityBase(userInfo.UserIdentity, AuthenticationMethodName, true), claims);
            #region Code to avoid issuing a Really long lived token
            // Cap the requested lifetime at the client certificate validity
            var newToken = new RequestToken
            {
                RequestedLifetime = GetRequestedLifetime(TimeSpan.Parse(RequestToken.RequestedLifetime)),
                ServiceId = RequestToken.ServiceId,
                RequestTokenTemplate = RequestToken.RequestTokenTemplate,
                ServiceUrl = RequestToken.ServiceUrl
            };


            #endregion Code to avoid issuing a Really long lived token

            // A new request token is passed instead of the submitted one so the capped lifetime is
            // what the service sees; the other fields are copied unchanged.
            return service.TokenForService(principal, newToken);
        }

        /// <summary>
        /// Gets the new requested lifetime, after comparing the client certificate's expiry
        /// date with the requestedLifetime. The lower one is returned
        /// </summary>
        /// <param name="requestedLifetime">The requested lifetime.</param>
        /// <returns>string indicating the capped lifetime</returns>
        private string GetRequestedLifetime(TimeSpan requestedLifetime)
        {
            // Without a present, valid certificate there is no expiry to cap against, so the
            // requested lifetime is returned as is.
            if (this.Request.ClientCertificate == null
                || !this.Request.ClientCertificate.IsPresent
                || !this.Request.ClientCertificate.IsValid)
            {
                return requestedLifetime.ToString();
            }

            var currentTime = SystemTime.Now;
            // Example: 8 hours requested with the certificate expiring in 3 hours gives a lifetime
            // of about 3 hours; 1 hour requested gives 1 hour.
            if (currentTime + requestedLifetime <= this.Request.ClientCertificate.ValidUntil)
            {
                return requestedLifetime.ToString();
            }
            // The result is a TimeSpan string, the same form the incoming RequestedLifetime is
            // parsed from.
            return (this.Request.ClientCertificate.ValidUntil - currentTime).ToString();
        }

        /// <summary>
        /// Gets the directory claim if possible. Useful if the client cert authentication was via UPN of user.
        /// </summary>
        /// <param name="userIdentity">The user identity.</param>
        /// <param name="issuer">The issuer (service id to which the token is being issued).</param>
        /// <returns>Directory claim if possible, null if not</returns>
        private static Claim GetDirectoryClaim(string userIdentity, string issuer)
        {
            // An empty user name or issuer cannot identify a directory entry, so no claim is
            // built.
            if (string.IsNullOrEmpty(userIdentity) || string.IsNullOrEmpty(issuer))
            {
                TraceHelper.Tracer.WriteVerbose("GetDirectoryClaim: either the user identity or issuer was not specified...No directory claim");
                return null;
            }

            var factory = ServiceLocation.GetInstanceOrDefault<IDirectoryClaimFactory>();
            // The missing-factory message is only written when verbose tracing is on; the null
            // result is the same either way.
            if (TraceHelper.Tracer.TraceVerbose)
            {
                if (factory == null)
                {
                    TraceHelper.Tracer.WriteVerbose("GetDirectoryClaim: The directory claim factory was not found...No directory claim");
                }
            }

            // The issuer is passed twice, as both issuer and original issuer, matching how the
            // other claims use the service id.
            return factory != null ? factory.CreateDirectoryClaim(userIdentity, issuer, issuer) : null;
        }
    }
}
