/*
 * Exposes a POST endpoint that takes a client's request token, re-issues the caller's claims under
 * the issuing token service and returns the new token as XML. The constructor and Authenticate
 * each look up the protocol choices manager. The constructor takes the issuing token service from
 * it and also hands that service to the base controller. ReIssueToken copies every claim of the
 * current principal, adds a directory claim from GetDirectoryClaim when none is present, and asks
 * the service for a token using a copy of the request token. RequestToken must be set before
 * Authenticate runs, since ReIssueToken reads it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Services.Framework;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Authentication.MireTor.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.MireTor.Controllers
{
    [SessionStateNotRequired]
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    public class MireTorAuthenticationController : BaseMvcController, IRequestTokenConsumer, IRequestContentTypeHolder
    {
        /// <summary>
        /// Name that the ProtocolEnabled attribute on Authenticate is given.
        /// </summary>
        public const string AuthenticationProtocolName = "MireTor";

        public RequestToken RequestToken { get; set; }

        public ITokenService TokenIssuingService { get; set; }

        public string RequestContentType { get; set; }

        public MireTorAuthenticationController()
        {
            IProtocolChoicesManager deliveryServicesFarm = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();

            // With no manager registered, both token services stay null, and Authenticate then
            // answers 500.
            if (deliveryServicesFarm == null) return;

            this.TokenIssuingService = deliveryServicesFarm.IssuingTokenService;
            base.TokenService = this.TokenIssuingService;
        }
        
        /// <summary>
        /// Handles incoming requests and returns an appropriate response. This action method will issue a new token based on the incoming
        /// request token from the client.
        /// </summary>
        /// <returns>An ActionResult</returns>
        [AcceptVerbs(HttpVerbs.Post), RequestTokenConsumerAttribute(Order = 4, UseSession = false), AcceptRequestContentTypesAttribute(new string[] { "application/vnd.obrotro.requesttoken+xml" }, Order = 2), AcceptResponseContentTypesAttribute(new string[] { "application/vnd.obrotro.requesttokenresponse+xml" }, ClientMustAcceptAllTypes = true, Order = 3), ClaimsAuthRequired(new string[] { }, Order = 1), ProtocolEnabled(ProtocolName = MireTorAuthenticationController.AuthenticationProtocolName, Order = 4)]
        public ActionResult Authenticate()
        {
            IProtocolChoicesManager deliveryServicesFarm = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();

            // Answers 500 instead of throwing when the manager, the principal or the issuing
            // service is missing; ReIssueToken dereferences both the principal and the service
            // without checks.
            if (deliveryServicesFarm == null) return HttpStatus(HttpStatusCode.InternalServerError);

            if (this.ClaimsPrincipal == null || this.TokenIssuingService == null) return HttpStatus(HttpStatusCode.InternalServerError);

            return Xml(RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(ReIssueToken()), "application/vnd.obrotro.requesttokenresponse+xml");
        }

        /// <summary>
        /// Builds the claim list and issues a token for a fresh RequestToken; RequestedLifetime is
        /// parsed and re-formatted as a TimeSpan, so a null or unparsable value makes this throw.
        /// </summary>
        protected IToken ReIssueToken()
        {
            // First copy all the claims from the original token
            List<Claim> originalClaims = new List<Claim>(this.ClaimsPrincipal.Claims);
            // Capacity is the original count; an added directory claim grows the list by one.
            List<Claim> claims = new List<Claim>(originalClaims.Count);
            // Each claim is rebuilt with the issuing service's Id as its second argument.
            claims.AddRange(originalClaims.Select(claim => new Claim(claim, this.TokenIssuingService.Id)));

            // Add the directory claim if it doesn't exist in the incoming token
            var directoryClaim = originalClaims.FirstOrDefault(DirectoryClaim.IsDirectoryClaim);
            // A directory claim already in the token is kept as copied above, and none is added.
            if (directoryClaim == null)
            {
                // The user name is read from the principal. If this returns null,
                // the token is issued without a directory claim.
                directoryClaim = GetDirectoryClaim(ClaimsPrincipal.Name, this.TokenIssuingService.Id);
                // A null result is skipped, so the token simply lacks a directory claim.
                if (directoryClaim != null)
                {
                    claims.Add(directoryClaim);
                }
            }

            // Issue the new token
            return this.TokenIssuingService.TokenForService(
                this.TokenIssuingService.ClaimsPrincipalFactory.CreatePrincipal(ClaimsPrincipal, claims),
                new RequestToken() { RequestedLifetime = TimeSpan.Parse(this.RequestToken.RequestedLifetime).ToString(), ServiceId = this.RequestToken.ServiceId, RequestTokenTemplate = this.RequestToken.RequestTokenTemplate, ServiceUrl = this.RequestToken.ServiceUrl });

        }

        private static Claim GetDirectoryClaim(string userIdentity, string issuer)
        {
            // An empty name or issuer yields null rather than an error.
            if(string.IsNullOrEmpty(userIdentity) || string.IsNullOrEmpty(issuer))
            {
                TraceHelper.Tracer.WriteVerbose("GetDirectoryClaim: either the user identity or issuer was not specified...No directory claim");
                return null;
            }
            IDirectoryClaimFactory directoryClaimFactory = ServiceLocation.GetInstanceOrDefault<IDirectoryClaimFactory>();
            // The verbose flag only gates the trace message; a missing factory still yields null
            // below.
            if (TraceHelper.Tracer.TraceVerbose && directoryClaimFactory == null)
                TraceHelper.Tracer.WriteVerbose("GetDirectoryClaim: The directory claim factory was not found...No directory claim");

            // The issuer string is passed as both the second and third argument.
            return directoryClaimFactory != null ? directoryClaimFactory.CreateDirectoryClaim(userIdentity, issuer, issuer) : null;
        }
    }
}
