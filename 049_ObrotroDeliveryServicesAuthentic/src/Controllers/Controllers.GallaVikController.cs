/*
 * Authenticates a user passed on by an access gateway and answers with either an XML token
 * response or a forbidden result carrying a reason string. The constructor resolves the protocol
 * choices manager, the Explicit factory and the provider from the service locator, and throws
 * ConfigurationErrorsException if any of them is missing. Both actions read
 * AuthorizationParameters, RequestToken and GallaVikWebService, which nothing in this class
 * assigns, so they must be set before an action runs. Each action first fetches access info from
 * the gateway web service and then checks the credentials. Authenticate checks the password
 * through ExplicitLogic, while AuthenticateNoPassword applies a domain restriction and then a
 * Kerberos lookup. On success, Claims and GetCredentialUpdateInfo feed
 * RequestTokenResponseFactory, and both outcomes clear and abandon the session.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Authentication.GallaVik.Client;
using Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.ActionResults;
using Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.MvcHelpers.Attributes;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Authentication.Exceptions;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Authentication.GallaVik.Properties;
using Gateway = Obrotro.DeliveryServices.Authentication.GallaVik.Configuration;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers
{
    /// <summary>
    ///     Controller encapsulating the Obrotro AG Basic authentication method.
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    public class GallaVikController : BaseMvcController, IRequestTokenConsumer, IExplicitLogicConsumer, IRequestContentTypeHolder, IGallaVikAuthorizationConsumer, IGallaVikWebServiceConsumer
    {
        #region Constants

        /// <summary>
        ///     This is the name of the authentication protocol handled by this controller.
        /// </summary>
        public const string AuthenticationProtocolName = "GallaVik";

        /// <summary>
        ///     The name of the action
        /// </summary>
        private const string ChangePasswordActionName = "ChangePassword";

        /// <summary>
        ///     The controller the change password action is on.
        /// </summary>
        private const string ChangePasswordController = "ExplicitForms";

        #endregion Constants

        #region Instance Fields
        /// <summary>
        /// Represents the issuer service identifer
        /// </summary>
        private readonly string Issuer;
        #endregion Instance Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GallaVikController class.
        /// </summary>
        public GallaVikController()
        {
            // A null result means no protocol choices manager is registered, and construction then
            // fails, so no controller ever exists without an issuing token service.
            IProtocolChoicesManager protocolChoiceManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (protocolChoiceManager != null)
            {
                TokenIssuingService = protocolChoiceManager.IssuingTokenService;
                // Issuer keeps the token service id as it was at construction, and it is used as
                // both issuer and original issuer on the access info and gateway claims. If
                // TokenIssuingService is replaced later, these claims keep the old id.
                Issuer = TokenIssuingService.Id;
            }
            else
            {
                TraceHelper.Tracer.WriteError("No Protocols Manager found in Service Locator");

                throw new ConfigurationErrorsException(Resources.NoProtocolsManager);
            }

            // The factory is used only here: each controller instance gets its own IExplicit from
            // CreateInstance.
            ExplicitFactory factory = ServiceLocation.GetInstanceOrDefault<ExplicitFactory>();
            if (factory == null)
            {
                TraceHelper.Tracer.WriteError("No Explicit factory found in Service Locator");

                throw new ConfigurationErrorsException(Resources.NoExplicitProvider);
            }

            // ExplicitLogic does the password check in Authenticate. It also supplies
            // DefaultDomain and the domain restriction for AuthenticateNoPassword, and
            // AllowUserPasswordChange for GetCredentialUpdateInfo.
            ExplicitLogic = factory.CreateInstance();

            // Provider is only checked here; GallaVikWebService is set later by the
            // GallaVikWebServiceConsumer filter at Order 6, before the action runs.
            Provider = ServiceLocation.GetInstanceOrDefault<IGallaVikProvider>();
            if (Provider == null)
            {
                TraceHelper.Tracer.WriteError("No Obrotro AG Web Service provider found in Service Locator");

                throw new ConfigurationErrorsException(Resources.NoAGWebServiceProvider);
            }

            TraceHelper.Tracer.WriteVerbose("GallaVik controller created");
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        ///     The logic for authenticating users.
        /// </summary>
        public IExplicit ExplicitLogic
        {
            get; set;
        }

        /// <summary>
        /// Sets or retrieves the request content type
        /// </summary>
        public string RequestContentType
        {
            get; set;
        }

        /// <summary>
        /// Sets or retrieves the request token
        /// </summary>
        /// <value>The request token.</value>
        public RequestToken RequestToken
        {
            // On success this token is handed to RequestTokenResponseFactory, whose constructor
            // and password claim step can overwrite its RequestedLifetime, so its state can differ
            // after the response is built.
            get;
            set;
        }

        /// <summary>
        /// Gets the token service required by the consumer
        /// </summary>
        public ITokenService TokenIssuingService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the authorization parameters
        /// </summary>
        public IDictionary<string, string> AuthorizationParameters
        {
            // The session id and user name, and the password in Authenticate, are read with the
            // indexer, so a missing key throws KeyNotFoundException. That exception lands in the
            // general catch and gives the "Unknown" failure. Only the domain key is optional.
            get;
            set;
        }

        /// <summary>
        ///     Defines the property in which the Obrotro AG Web Service should be placed
        /// </summary>
        public Client.IGallaVikWebService GallaVikWebService
        {
            // Both actions call GetAccessInfo on this service, and Claims reads its Gateway to
            // build the gateway claim.
            get;
            set;
        }

        /// <summary>
        ///     This represents the Resource Provider
        /// </summary>
        public IGallaVikProvider Provider
        {
            // The private setter means the provider can only be assigned in the constructor, which
            // rejects a null value.
            get;
            private set;
        }

        #endregion Properties

        #region Action Handlers

        /// <summary>
        ///     Authenticates the user with the credentials passed on by the gateway
        /// </summary>
        [ExplicitLogicConsumer(Order = 7)]
        [GallaVikAuthorizationHeader(PasswordRequired = true, Order = 5)]
        [GallaVikWebServiceConsumer(Order = 6)]
        [AcceptVerbs(HttpVerbs.Post)]
        [AcceptRequestContentTypes("application/vnd.obrotro.requesttoken+xml", Order = 1)]
        [AcceptResponseContentTypes("application/vnd.obrotro.requesttokenresponse+xml", Order = 2)]
        [ProtocolEnabled(Order = 3, ProtocolName = AuthenticationProtocolName)]
        [RequestTokenConsumer(Order = 4)]
        public ActionResult Authenticate()
        {
            // The steps run in a set order: access info is fetched before any credential check, so
            // a gateway callback failure is reported without the password ever being tested.
            try
            {
                string agSessionId = this.AuthorizationParameters[GallaVikAuthorizationHeaderAttribute.AGSessionIdKey];
                string agUserName = this.AuthorizationParameters[GallaVikAuthorizationHeaderAttribute.AGUserNameKey];
                string agPassword = this.AuthorizationParameters[GallaVikAuthorizationHeaderAttribute.AGPasswordKey];
                // If the header carries no domain, null is passed to both GetAccessInfo and
                // ExplicitLogic.Authenticate, and they decide how to handle it.
                string agDomain = this.AuthorizationParameters.ContainsKey(GallaVikAuthorizationHeaderAttribute.AGDomainKey) ? this.AuthorizationParameters[GallaVikAuthorizationHeaderAttribute.AGDomainKey] : null;

                TraceHelper.Tracer.WriteVerbose("[Authenticate] Perform callback");

                // A null AccessInfo is treated as a communication failure, and the action returns
                // "WebServiceCommsFailed" without checking credentials.
                AccessInfo agInfo = this.GallaVikWebService.GetAccessInfo(agSessionId, agUserName, agDomain);
                if (agInfo == null)
                {
                    LogHelper.AGWebServiceCommsFailed();

                    return this.AuthenticationFailureView("WebServiceCommsFailed");
                }

                TraceHelper.Tracer.WriteVerbose("[Authenticate] Callback created accessInfo");
                // Only whether a password was supplied is traced, never its value.
                TraceHelper.Tracer.WriteVerbose("[Authenticate] Username: {0} Domain: {1} Password supplied: {2}", agUserName, agDomain, !string.IsNullOrEmpty(agPassword));

                // On success the result's UserInfo becomes the token subject, and its PasswordInfo
                // decides whether a change password URL is offered.
                AuthenticationResult authResult = ExplicitLogic.Authenticate(agUserName, agDomain, agPassword);
                if (authResult.IsSuccess())
                {
                    TraceHelper.Tracer.WriteVerbose("[Authenticate] Authentication succeeded");
                    
                    // Claims are built only on success, from the access info fetched above and the
                    // gateway of the current web service.
                    return this.AuthenticationSuccessView(authResult, this.Claims(agInfo));
                }
                else
                {
                    TraceHelper.Tracer.WriteVerbose("[Authenticate] Authentication failed with error: {0}", authResult.AuthenticationStatus);

                    // An InvalidDomain status logs only the domain, and any other status logs the
                    // status, user and domain. Both branches return the same "BadCredentials"
                    // reason, so the caller cannot tell them apart.
                    if (authResult.AuthenticationStatus == AuthenticationStatus.InvalidDomain)
                    {
                        LogHelper.LogInvalidDomain(agDomain);
                    }
                    else
                    {
                        LogHelper.LogGeneralCredentialFailure(authResult.AuthenticationStatus, agUserName, agDomain);
                    }

                    return this.AuthenticationFailureView("BadCredentials");
                }
            }
            catch (AGException agEx)
            {
                // An AGException maps to "WebServiceCallbackFailed". This catch must stay before
                // the general Exception catch, or it would be unreachable and the code would not
                // compile.
                LogHelper.AGWebServiceFailed(agEx);

                return this.AuthenticationFailureView("WebServiceCallbackFailed");
            }
            catch (Exception ex)
            {
                // Every other exception, including a missing header key, is logged and reported as
                // "Unknown".
                LogHelper.AuthenticationFailed(ex);

                return this.AuthenticationFailureView("Unknown");
            }
        }

        /// <summary>
        ///     Authenticates the user passed on by the gateway without a password
        /// </summary>
        /// <returns>
        ///     AuthSuccess if login succeeds and access check succeeds
        ///     AuthFailure if login fails or access check fails
        /// </returns>
        [GallaVikAuthorizationHeader(PasswordRequired = false, Order = 5)]
        [ExplicitLogicConsumer(Order = 7)]
        [AcceptVerbs(HttpVerbs.Post)]
        [GallaVikWebServiceConsumer(Order = 6)]
        [AcceptResponseContentTypes("application/vnd.obrotro.requesttokenresponse+xml", Order = 2)]
        [RequestTokenConsumer(Order = 4)]
        [AcceptRequestContentTypes("application/vnd.obrotro.requesttoken+xml", Order = 1)]
        [ProtocolEnabled(Order = 3, ProtocolName = AuthenticationProtocolName)]
        public ActionResult AuthenticateNoPassword()
        {
            // Unlike Authenticate, this action reads no password, checks the domain restriction
            // itself, and authenticates the parsed identity through IKerberosAuthenticator rather
            // than ExplicitLogic.
            try
            {
                string agSessionId = this.AuthorizationParameters[GallaVikAuthorizationHeaderAttribute.AGSessionIdKey];
                string agUserName = this.AuthorizationParameters[GallaVikAuthorizationHeaderAttribute.AGUserNameKey];
                string agDomain = this.AuthorizationParameters.ContainsKey(GallaVikAuthorizationHeaderAttribute.AGDomainKey) ? this.AuthorizationParameters[GallaVikAuthorizationHeaderAttribute.AGDomainKey] : null;

                TraceHelper.Tracer.WriteVerbose("[Authenticate] Perform callback");

                AccessInfo agInfo = this.GallaVikWebService.GetAccessInfo(agSessionId, agUserName, agDomain);
                if (agInfo == null)
                {
                    LogHelper.AGWebServiceCommsFailed();

                    return this.AuthenticationFailureView("WebServiceCommsFailed");
                }

                TraceHelper.Tracer.WriteVerbose("[Authenticate] Callback created accessInfo");

                // The user name, the header domain and the configured DefaultDomain are combined
                // into one UserInfo. Its UserIdentity is what Kerberos is asked about below.
                UserInfo userInfo = UserInfo.Parse(agUserName, agDomain, this.ExplicitLogic.Settings.DefaultDomain, null, false);

                // Test only in the case of domain restriction.
                try
                {
                    // The domain restriction runs before the Kerberos lookup, so a disallowed
                    // domain is rejected as "BadCredentials" without any directory call.
                    ExplicitLogic.PerformDomainRestriction(userInfo);
                    TraceHelper.Tracer.WriteVerbose("[Authenticate] Domain restriction test: PASSED");
                }
                catch (InvalidDomainException)
                {
                    LogHelper.LogInvalidDomain(agDomain);

                    return this.AuthenticationFailureView("BadCredentials");
                }

                AuthenticationSettings authSettings = ServiceLocation.GetInstance<AuthenticationSettings>();
                // The second argument is null, so no password takes part in this authentication;
                // the parsed identity alone decides the result.
                AuthenticationResult authResult = ServiceLocation.GetInstance<IKerberosAuthenticator>().Authenticate(userInfo.UserIdentity, null);
                if (authResult.IsSuccess())
                {
                    // A successful authentication is logged only when the logging level is exactly
                    // Info; at any other level only the trace line is written.
                    if (authSettings.LoggingLevel == AuthenticationSettings.LogLevel.Info)
                    {
                        LogHelper.LogAuthenticationSucceeded(agUserName, agDomain);
                    }

                    TraceHelper.Tracer.WriteVerbose("[Authenticate] Authentication succeeded");

                    return this.AuthenticationSuccessView(authResult, this.Claims(agInfo));
                }
                else
                {
                    TraceHelper.Tracer.WriteVerbose("[Authenticate] Authentication failed with error: {0}", authResult.AuthenticationStatus);

                    if (authResult.AuthenticationStatus == AuthenticationStatus.InvalidDomain)
                    {
                        LogHelper.LogInvalidDomain(agDomain);
                    }
                    else
                    {
                        LogHelper.LogGeneralCredentialFailure(authResult.AuthenticationStatus, agUserName, agDomain);
                    }

                    return this.AuthenticationFailureView("BadCredentials");
                }
            }
            catch (MissingDomainException)
            {
                // A MissingDomainException raised anywhere in the try block is logged as an
                // invalid empty domain. It is reported as "BadCredentials", the same reason as
                // other credential failures.
                LogHelper.LogInvalidDomain(string.Empty);

                return this.AuthenticationFailureView("BadCredentials");
            }
            catch (AGException agEx)
            {
                LogHelper.AGWebServiceFailed(agEx);
                
                return this.AuthenticationFailureView("WebServiceCallbackFailed");
            }
            catch (Exception ex)
            {
                LogHelper.AuthenticationFailed(ex);

                return this.AuthenticationFailureView("Unknown");
            }
        }

        /// <summary>
        ///     Get extended information about possible change password.
        /// </summary>
        /// <param name="authResult">The authentication result.</param>
        private CredentialUpdateInfo GetCredentialUpdateInfo(AuthenticationResult authResult)
        {
            // The result is always non-null because RequestTokenResponseFactory rejects a null
            // value. Its Name and Id are filled in later by the factory's AddExtensions.
            CredentialUpdateInfo result = new CredentialUpdateInfo();
            // The URL is set only when password info exists, the user may change the password, and
            // the setting is Partial. With any other AllowUserPasswordChange value the result has
            // no UpdateServiceUrl.
            if (authResult.PasswordInfo != null && 
                authResult.PasswordInfo.CanChangePassword && 
                this.ExplicitLogic.Settings.AllowUserPasswordChange == AllowPasswordChangeValue.Partial)
            {
                // This resolves an absolute URL for the ExplicitForms ChangePassword action from
                // the current request. The route name is formatted invariantly as
                // "ExplicitForms.ChangePassword".
                result.UpdateServiceUrl = new MvcAbsoluteRouteResolver(this.ControllerContext.RequestContext).ResolveRoute(
                    new RouteValueDictionary { { "action", ChangePasswordActionName }, { "controller", ChangePasswordController } },
                    string.Format(CultureInfo.InvariantCulture, "{0}.{1}", ChangePasswordController, ChangePasswordActionName));
            }

            return result;
        }

        /// <summary>
        ///     Create the necessary claims for this authentication type to the flow.
        /// </summary>
        /// <param name="accessInfo">The accessInfo.</param>
        private IEnumerable<Claim> Claims(AccessInfo accessInfo)
        {
            // Capacity 2 matches the two claims added at most. Either claim can be missing, so the
            // returned list may be empty.
            List<Claim> additionalClaims = new List<Claim>(2);

            // Ensure that there is a HasAccessInfo claim.
            Claim hasAccessInfoClaim = HasAccessInfoClaim.CreateHasAccessInfoClaim(null, this.Issuer, this.Issuer, accessInfo);
            if (hasAccessInfoClaim != null)
            {
                additionalClaims.Add(hasAccessInfoClaim);
            }

            // Ensure that there is a GatewayClaim.
            Claim gatewayClaim = this.GatewayClaimFromFoundGateway(GallaVikWebService.Gateway);
            // A null here means the gateway was missing or had no cluster; authentication still
            // succeeds, just without a gateway claim.
            if (gatewayClaim != null)
            {
                additionalClaims.Add(gatewayClaim);
            }

            return additionalClaims;
        }

        /// <summary>
        /// Gets the gateway claim from found gateway.
        /// </summary>
        /// <param name="accessGateway">The access gateway.</param>
        private Claim GatewayClaimFromFoundGateway(Configuration.Interfaces.AccessGateway accessGateway)
        {
            // Both guard cases return null with a warning instead of throwing. For example, a
            // gateway whose Cluster is "" yields no gateway claim.
            if (accessGateway == null)
            {
                TraceHelper.Tracer.WriteWarning("[GatewayClaim] No Access Gateway found?");
                return null;
            }

            if (string.IsNullOrEmpty(accessGateway.Cluster))
            {
                TraceHelper.Tracer.WriteWarning("[GatewayClaim] AccessGateway.Cluster is null or empty");
                return null;
            }

            TraceHelper.Tracer.WriteVerbose("Creating Gateway Claim");
            // The cluster name and the converted evidence become the gateway claim, with Issuer as
            // both issuer and original issuer.
            return GatewayClaim.CreateGatewayClaim(null, this.Issuer, this.Issuer, accessGateway.Cluster, this.TransformGatewayEvidence(accessGateway.Evidence));
        }

        /// <summary>
        ///     Logs out of Obrotro AG
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Logout()
        {
            // Logout only returns 200 OK and does not touch session or token state.
            return new HttpStatusActionResult(HttpStatusCode.OK);
        }

        /// <summary>
        ///     Generates a successful authentication response
        /// </summary>
        /// <param name="authResult">Has the user info</param>
        /// <param name="additionalClaims">The claims to add to the RST</param>
        protected ActionResult AuthenticationSuccessView(AuthenticationResult authResult, IEnumerable<Claim> additionalClaims)
        {
            // Session can be null when session state is unavailable, so it is guarded. It is
            // cleared and abandoned on success too, so nothing stored during the request outlives
            // it.
            if (Session != null)
            {
                Session.Clear();
                Session.Abandon();
            }
                        
            // The factory's response is serialized as XML with the same content type that
            // AcceptResponseContentTypes declares for the actions.
            return
                Xml(
                    new RequestTokenResponseFactory(this.TokenIssuingService, this.RequestToken, authResult.UserInfo, additionalClaims, GetCredentialUpdateInfo(authResult)).Create(),
                    "application/vnd.obrotro.requesttokenresponse+xml");
        }

        /// <summary>
        ///     Generates a authentication failed response
        /// </summary>
        /// <param name="reason">the reason for the failure</param>
        protected ActionResult AuthenticationFailureView(string reason)
        {
            if (Session != null)
            {
                Session.Clear();
                Session.Abandon();
            }

            // The reasons passed here are "WebServiceCommsFailed", "BadCredentials",
            // "WebServiceCallbackFailed" and "Unknown", and the session is cleared first, just as
            // on success.
            return new GallaVikForbiddenActionResult(reason);
        }

        /// <summary>
        /// This copies the configuration's evidence into the claims' GatewayEvidence type field by
        /// field. A null input gives null, which is passed on to CreateGatewayClaim.
        /// </summary>
        private GatewayEvidence TransformGatewayEvidence(Gateway.Interfaces.GatewayEvidence evidence)
        {
            if (evidence == null)
            {
                return null;
            }

            return new GatewayEvidence
            {
                GatewayHeader = evidence.GatewayHeader,
                GatewayVipHeader = evidence.GatewayVipHeader,
                RemoteServer = evidence.RemoteServer,
                XforwardedForHeader = evidence.XforwardedForHeader
            };
        }

        #endregion Action Handlers
    }
}
