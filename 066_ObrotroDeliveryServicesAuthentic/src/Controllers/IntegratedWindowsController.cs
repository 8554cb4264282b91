/*
 * Issues a security token to a caller whom Windows has already authenticated, in reply to a POST
 * that carries a request token. The Authenticate action runs behind filter attributes that check
 * that the protocol is enabled, check the request and response content types and require
 * integrated Windows authentication. It reads RequestUserIdentity and RequestToken, which must
 * already be set when it runs. Authenticate finds the token service, CreateResponseToken wraps the
 * result, and GetToken builds the claims and principal. GetToken then asks the service for the
 * token, and the response is written as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.Authentication.IntegratedWindows.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Controllers
{
	[SessionStateNotRequiredAttribute]
	[OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
	public class IntegratedWindowsController : BaseMvcController, IIntegratedWindowsAuthenticationConsumer, IRequestTokenConsumer, IRequestContentTypeHolder
	{
		public const string AuthenticationProtocolName = "IntegratedWindows";

		public WindowsIdentity RequestUserIdentity
		{
			get;
			set;
		}

		public RequestToken RequestToken
		{
			get;
			set;
		}

		public ITokenService TokenIssuingService
		{
			get;
			set;
		}
		
		/// <summary>
		/// Gets or sets the Content-Type header of the incomming request.
		/// </summary>
		public string RequestContentType
		{
			get;
			set;
		}

		/// <summary>
		/// Initializes a new instance of the IntegratedWindowsController using the ServiceLocator.
		/// </summary>
		public IntegratedWindowsController()
        {
			// The constructor fills TokenIssuingService only when a manager is registered;
			// otherwise the property stays null. Authenticate does not read this property and
			// looks up the service again itself.
			var protocolChoicesManager = ServiceLocation.GetInstanceOrDefault< IProtocolChoicesManager>();

			if (protocolChoicesManager != null)
			{
				TokenIssuingService = protocolChoicesManager.IssuingTokenService;
			}
		}

		/// <summary>
		/// Authenticates using Pass-Through Authentication.
		/// </summary>
		/// <returns>
		/// An XML request token response, or a HttpStatusCodeResult on failure
		/// </returns>
		[ProtocolEnabledAttribute(Order = 4, ProtocolName = AuthenticationProtocolName)]
		[AcceptResponseContentTypesAttribute(new string[] { RequestTokenResponse.ContentType }, ClientMustAcceptAllTypes = true, Order = 3)]
		[AcceptRequestContentTypesAttribute(new string[] { RequestToken.ContentType }, Order = 2)]
		[AcceptVerbs(HttpVerbs.Post)]
		[RequestTokenConsumer(UseSession = false, Order = 4)]
		[LocalIntegratedWindowsAuthenticationRequired(Order = 1)]
		public ActionResult Authenticate()
		{
			// The manager is looked up again on each request, so a missing manager or token
			// service returns a 500 status instead of throwing.
			var protocolChoicesManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
			if (protocolChoicesManager == null)
				return HttpStatus(HttpStatusCode.InternalServerError);

			var tokenIssuingService = protocolChoicesManager.IssuingTokenService;
			if (tokenIssuingService == null)
				return HttpStatus(HttpStatusCode.InternalServerError);

			// Unlike the other lookups, this uses GetInstance rather than GetInstanceOrDefault, so
			// the settings are expected to be registered.
			var settings = ServiceLocation.GetInstance<AuthenticationSettings>();
			if (settings.LoggingLevel == AuthenticationSettings.LogLevel.Full)
			{
				// RequestUserIdentity must be non-null here, and again in GetToken.
				LogHelper.LogAuthenticationSuccess(RequestUserIdentity.Name);
			}
			
			// This content type is the same one the response-type attribute requires the client to
			// accept.
			return Xml(CreateResponseToken(tokenIssuingService), RequestTokenResponse.ContentType);
		}


		private RequestTokenResponse CreateResponseToken(ITokenService service)
		{
			// Argument Validation
			if (service == null)
			{
				throw new ArgumentNullException("service");
			}

			IToken token = GetToken(service);

			return RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(token);
		}


		protected IToken GetToken(ITokenService service)
		{
			// Determine the user identity from the security identifier of the users WindowsIdentity
			string domainQualifiedUserIdentity = RequestUserIdentity.User.Value;

			// If Groups is null, an empty array is used, so the SID claim carries no group SIDs
			// instead of failing.
			string[] requestUserGroupNames = RequestUserIdentity.Groups != null ?
				RequestUserIdentity.Groups.Select(sid => sid.Value).ToArray()
				: new string[0];

			// The SID claim is always the first claim in the list; service.Id is passed for both
			// of its issuer-position arguments.
			var claimsFromDirectory = new List<Claim> { SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null,service.Id, service.Id, domainQualifiedUserIdentity, requestUserGroupNames) };

			// The directory claim is keyed on the account name, not on the SID used above.
			var usernameDirectoryClaim = GetDirectoryClaim(userIdentity: RequestUserIdentity.Name, issuer: service.Id);

			if (usernameDirectoryClaim != null)
			{
				TraceHelper.Tracer.WriteVerbose("Adding directory claim to Token.");
				claimsFromDirectory.Add(usernameDirectoryClaim);
			}

			// The identity is built with its third argument set to true, from the Windows name and
			// authentication type.
			var principal = service.ClaimsPrincipalFactory.CreatePrincipal(new IdentityBase(RequestUserIdentity.Name,RequestUserIdentity.AuthenticationType,true), claimsFromDirectory);
			// Only these four fields are copied into a fresh RequestToken. RequestedLifetime is
			// parsed and re-serialised, so "1:0:0" becomes "01:00:00". An unparsable value throws
			// FormatException and a null one throws ArgumentNullException.
			return service.TokenForService(principal, new RequestToken
			{
				RequestedLifetime = TimeSpan.Parse(RequestToken.RequestedLifetime).ToString(),
				ServiceId = RequestToken.ServiceId,
				RequestTokenTemplate = RequestToken.RequestTokenTemplate,
				ServiceUrl = RequestToken.ServiceUrl
			});

		}

        private static Claim GetDirectoryClaim(string userIdentity, string issuer)
        {
            // Missing input gives no directory claim rather than an exception, and GetToken then
            // just skips adding it.
            if (string.IsNullOrEmpty(userIdentity) || string.IsNullOrEmpty(issuer))
            {
                TraceHelper.Tracer.WriteVerbose("GetDirectoryClaim: either the user identity or issuer was not specified...No directory claim");
                return null;
            }

            var directoryClaimFactory = ServiceLocation.GetInstanceOrDefault<IDirectoryClaimFactory>();


            // The message is written only when verbose tracing is on; a missing factory still
            // yields null either way.
            if (TraceHelper.Tracer.TraceVerbose && (directoryClaimFactory == null))
            {
                TraceHelper.Tracer.WriteVerbose("GetDirectoryClaim: The directory claim factory was not found...No directory claim");
            }

            // The issuer value is passed for two of the factory's three arguments.
            return directoryClaimFactory == null ? null : directoryClaimFactory.CreateDirectoryClaim(userIdentity,issuer, issuer);
        }

	   /// <summary>
	   /// This binds the base authentication-required attribute to this component's tracer, so
	   /// Authenticate can apply it as its Order 1 filter.
	   /// </summary>
	   private class LocalIntegratedWindowsAuthenticationRequiredAttribute : IntegratedWindowsAuthenticationRequiredAttribute
		{
			public LocalIntegratedWindowsAuthenticationRequiredAttribute() : base(TraceHelper.Tracer)
			{
			}		
		}
    }
}
