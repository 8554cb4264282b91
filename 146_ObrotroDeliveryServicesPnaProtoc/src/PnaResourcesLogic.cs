/*
 * Serves PNAgent protocol requests: it enumerates resources, builds launch directives, powers off
 * machines and lists sessions for reconnection. Each public entry point rejects a null argument,
 * runs a private worker and turns failures into PnaResourcesException carrying a PNA error id.
 * Each worker takes the access token stored at construction, or else builds one from the request
 * credentials. It then builds an IRequestWrapper holding the detected and supplied client details,
 * and calls the resource, launch, session or machine-control utilities. When subscriptions are
 * enabled, each launch or power-off target is checked for a required subscription first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using System.Security.Principal;

using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using com.obrotro.wing.core;
using com.obrotro.wing.core.xmlclient.transactions.machinecontrol;
using com.obrotro.xml.rt;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ServiceLocator;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.WING.Adaptors;

using InternalAPI.MPSSourceApi;

using NFuseProtocol;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>
    /// PNAgent Resource Logic
    /// </summary>
    public class PnaResourcesLogic
    {
        /// <summary> Launch failed with error of 'unsupported client type'</summary>
        public const string UnsupportedClientTypeError = "UnsupportedClientType";

        /// <summary> Cookie name used to override scope </summary>
        internal const string scopeCookieName = "Scope";

        /// <summary>constant for prelaunch scope </summary>
        private const string prelaunchScope = "$PRELAUNCH$";

        /// <summary>constant for anonymous prelaunch scope </summary>
        private const string anonymousPrelaunchScope = "$ANONYMOUS_PRELAUNCH$";

        /// <summary>
        /// Shared tracer used by the static helpers as well as the instance methods.
        /// </summary>
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Used when a launch request lists no client types, so such requests take the ICA path.
        /// </summary>
        private static readonly string[] defaultClientTypes = new[] { ClientType.ICA_30.ToString() };

        /// <summary>
        /// Shared static marshaller that serialises enumeration and session-reconnect responses to
        /// UTF-8 strings; it is built with the arguments (5, 5).
        /// </summary>
        private static readonly NFuseProtocolMarshaller nFuseProtocolMarshaller = new NFuseProtocolMarshaller(5, 5);

        /// <summary>
        /// Built for the current machine-control DTD major and minor version; it is used only to
        /// serialise the empty success response of a power-off.
        /// </summary>
        private static readonly MachineControlProtocol.MachineControlProtocolMarshaller machineControlProtocolMarshaller = new MachineControlProtocol.MachineControlProtocolMarshaller(MachineControlDtd.currentVersionMajor, MachineControlDtd.currentVersionMinor);
        /// <summary>
        /// Used to reach the controller for gateway state and passed to the RADE launch.
        /// </summary>
        private readonly ControllerContext controllerContext;

        /// <summary>
        /// Set only when the constructor receives a Windows identity; while it is null, every
        /// operation builds a token from the credentials inside its request instead.
        /// </summary>
        private readonly WingSIDBasedAccessToken webServerAccessToken;

        /// <summary>
        /// Copied onto every request wrapper made by GetRequestWrapper, next to the client address
        /// supplied in the request body.
        /// </summary>
        private readonly string detectedClientAddress;

        /// <summary>
        /// Gives the launchable-resource filter used in enumeration and the subscription check used
        /// before launch and power-off.
        /// </summary>
        private readonly PnaResourceSubscriptionUtilities subscriptionUtils;

        /// <summary>
        /// Maps machine-control error ids from PowerOff to PNA error ids; several sources share one
        /// target, for example not-permitted, not-supported, not-trusted and service-unavailable
        /// all become ResourceUnavailableError. Ids not listed here fall back to CharlotteError in
        /// PerformDesktopControl.
        /// </summary>
        private static readonly Dictionary<string, string> powerOffErrorLookup = new Dictionary<string, string>()
            {
                { "no-available-workstation", PnaErrorIds.NoAvailableWorkstationError },
                { MachineControlDtd.ErrorId_no_machine, PnaErrorIds.NoAvailableWorkstationError },
                { MachineControlDtd.ErrorId_operation_in_progress, PnaErrorIds.OperationInProgressError },
                { MachineControlDtd.ErrorId_in_maintenance_mode , PnaErrorIds.WorkstationInMaintenanceError },
                { "connection-refused", PnaErrorIds.WorkstationConnectionRefusedError },
                { MachineControlDtd.ErrorId_not_permitted, PnaErrorIds.ResourceUnavailableError },
                { MachineControlDtd.ErrorId_not_supported, PnaErrorIds.ResourceUnavailableError },
                { "not-trusted", PnaErrorIds.ResourceUnavailableError },
                { "service-unavailable", PnaErrorIds.ResourceUnavailableError }
            };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context">action context</param>
        /// <param name="detectedClientAddress">detected client address</param>
        /// <param name="windowsIdentity">Windows identity if present</param>
        /// <param name="isSmartcard">True if the user passed a smartcard credential</param>
        public PnaResourcesLogic(ControllerContext context, string detectedClientAddress, WindowsIdentity windowsIdentity = null, bool isSmartcard = false)
        {
            // The context is required because launch reads the controller and RADE launch passes
            // the context on; the detected address may be null.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.controllerContext = context;
            this.subscriptionUtils = new PnaResourceSubscriptionUtilities();
            this.detectedClientAddress = detectedClientAddress;

            // With a Windows identity the token is built once here and reused by every operation
            // of this instance, and the smartcard flag is recorded on it; without an identity,
            // isSmartcard has no effect.
            if (windowsIdentity != null)
            {
                this.webServerAccessToken = PnaResourceUtilities.GetAccessToken(windowsIdentity);
                this.webServerAccessToken.IsSmartcard = isSmartcard;
            }

        }

        /// <summary>
        /// Access enumerate resources
        /// </summary>
        /// <param name="enumRequest">Enumeration request</param>
        /// <returns>Enumeration of resources as PNA Agent Resources response</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="enumRequest"/> is null</exception>
        /// <exception cref="PnaResourcesException">Thrown for PNA errors/returns PNA error ids</exception>
        public string Enumerate(TRequestAppData enumRequest)
        {
            if (enumRequest == null)
            {
                throw new ArgumentNullException("enumRequest");
            }

            // Catch order matters because Exception comes last: access token failures go through
            // PnaAccessTokenExceptionHelper, an unavailable farm becomes ResourceUnavailableError
            // with the original as inner exception, a PnaResourcesException is traced and rethrown
            // unchanged, and anything else goes through PnaResourceUtilities.HandleException.
            try
            {
                string results = this.EnumerateResources(enumRequest); 
                return results;                
            }
            catch (AccessTokenException pte)
            {
                throw PnaAccessTokenExceptionHelper.HandleException(pte, "enumerate");
            }
            catch (FarmUnavailableException fe)
            {
                tracer.WriteError("PnaResourcesLogic: enumeration FarmUnavailableException, no more to try");
                throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError, fe);
            }
            catch (PnaResourcesException pe)
            {
                tracer.WriteError("PnaResourcesLogic: enumeration: {0}", pe);
                throw;
            }
            catch (Exception exc)
            {
                throw PnaResourceUtilities.HandleException(exc, "enumerate");
            }
        }

        /// <summary>
        /// Runs the enumeration steps in order: token, expired-password check, request wrapper with
        /// optional scope, resource lookup, reduction to launchable (subscribed) resources,
        /// filtering, conversion to app data, then UTF-8 marshalling.
        /// </summary>
        private string EnumerateResources(TRequestAppData reqData)
        {
            tracer.WriteInformation("PnaResourcesLogic: enumerating");

            // The stored web-server token wins; otherwise the token comes from the credentials in
            // the request.
            WingSIDBasedAccessToken wingToken = this.webServerAccessToken ?? PnaResourceUtilities.GetAccessToken(reqData.Credentials.ToCredentials());

            // Verify not an expired password (this should only happen with old passwords
            // otherwise the authentication of the password will trigger this in the http handler)
            if ((wingToken != null)
                && (wingToken.Token is ChangeablePasswordBasedAccessToken)
                && ((ChangeablePasswordBasedAccessToken) wingToken.Token).HasPasswordExpired)
            {
                throw new PnaResourcesException(PnaErrorIds.CharlotteErrorCredentialsMustChange);
            }

            // The wrapper carries the client address and name from the request and, when the
            // request names one of the two prelaunch scopes, that scope.
            IRequestWrapper requestWrapper = this.GetRequestWrapper(reqData, wingToken);

            // Trace
            string userString = PnaResourceUtilities.GetUserStringFromAccessToken(wingToken);
            tracer.WriteInformation("PnaResourcesLogic: Enumerating for user '{0}'", userString);

            // Invoke Wing API
            ResourcesEnumerationResult resourcesEnum = ResourceUtilities.FindResources(requestWrapper);

            // ReSharper disable once PossibleNullReferenceException
            IEnumerable<ResourceWrapper> subscribedResources = this.subscriptionUtils.GetLaunchableResources(resourcesEnum, userString, requestWrapper);

            // remove duplicates
            IEnumerable<ResourceWrapper> filteredResources = PnaResourceUtilities.FilterResources(reqData, requestWrapper, subscribedResources);

            // Marshall Results to PNA Agent Response Object
            XmlMessage appData = Converter.ConvertResourcesToResponseAppData(filteredResources, reqData);

            // ReSharper disable once PossibleNullReferenceException
            string marshalledAppData = nFuseProtocolMarshaller.MarshallMessageUTF8(appData);

            return marshalledAppData;
        }

        /// <summary>
        /// Gets the launch directives.
        /// </summary>
        /// <param name="reqData">The request data.</param>
        /// <returns></returns>
        public PnaLaunchDirectives GetLaunchDirectives(PNAgentProtocol.TPNAgentResourceRequest reqData)
        {
            if (reqData == null)
            {
                throw new ArgumentNullException("reqData");
            }

            // Unlike Enumerate, a PnaResourcesException is caught first and rethrown without
            // tracing, so it never reaches the general handler.
            try
            {
                PnaLaunchDirectives results = this.GetLaunchDirectivesInternal(reqData);
                return results;
            }
            catch (PnaResourcesException)
            {
                throw;
            }
            catch (AccessTokenException pte)
            {
                throw PnaAccessTokenExceptionHelper.HandleException(pte, "launch");
            }
            catch (FarmUnavailableException fe)
            {
                tracer.WriteError("PnaResourcesLogic: launch FarmUnavailableException, no more to try");
                throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError, fe);
            }
            catch (Exception exc)
            {
                throw PnaResourceUtilities.HandleException(exc, "launch");
            }
        }

        /// <summary>
        /// Checks the logon method, builds the token and launch wrapper, and applies any gateway
        /// state before choosing a path. A request with a HostId reconnects to a session; otherwise
        /// RADE is tried if listed, then ICA_30, and any other list fails with
        /// UnsupportedClientTypeError. For example, ClientType holding both the RADE and ICA_30
        /// strings takes the RADE path, since that check comes first.
        /// </summary>
        private PnaLaunchDirectives GetLaunchDirectivesInternal(PNAgentProtocol.TPNAgentResourceRequest reqData)
        {
            LogonMethodValue expectedValue = GetAllowedLogonMethod();
            LogonMethodValue value;
            // A missing LogonMethod counts as prompt. A value that fails to parse, or parses to
            // anything other than the configured method, is rejected as bad credentials. For
            // example, with no configuration the expected value is prompt, so a null LogonMethod
            // passes and any other parsed value fails.
            if (!EnumParser<LogonMethodValue>.TryParse(reqData.LogonMethod ?? LogonMethodValue.prompt.ToString(), out value) || value != expectedValue)
            {
                tracer.WriteError("PnaResourcesLogic: Invalid Logon method requested: '{0}' (supported value: '{1}')", reqData.LogonMethod, expectedValue);
                throw new PnaResourcesException(PnaErrorIds.CharlotteErrorBadCredentials);
            }

            // Invoke Wing API to perform launch
            // Grab the web server access token if it was stored
            WingAccessToken token = this.webServerAccessToken ?? PnaResourceUtilities.GetAccessToken(reqData.Credentials.ToCredentials());

            // The launch wrapper may also take a prelaunch scope from the request cookies.
            IRequestWrapper requestWrapper = this.GetRequestWrapperForLaunch(reqData, token);

            // Find the gateway state from the controller
            // ReSharper disable once SuspiciousTypeConversion.Global
            IGatewayStateHolder gatewayStateHolder = this.controllerContext.Controller as IGatewayStateHolder;

            // Decide whether or not this request is for AG and set the gateway object appropriately
            UpdateRequestGatewayState(requestWrapper, gatewayStateHolder);

            // Check for session reconnection
            if (reqData.HostId != null)
            {
                // The HostId path skips the RADE check and the subscription check, and treats
                // Resource as a session id.
                return GetSessionLaunchDirectives(reqData, requestWrapper);
            }

            // Get client types
            string[] clientTypes = reqData.ClientType ?? defaultClientTypes;

            // These checks compare against the strings from ClientType's ToString, so the request
            // must use exactly those spellings, as Contains here is case-sensitive.
            if (clientTypes.Contains(ClientType.RADE.ToString()))
            {
                return this.GetResourceRadeLaunchDirectives(reqData, token, requestWrapper);
            }

            if (clientTypes.Contains(ClientType.ICA_30.ToString()))
            {
                return this.GetResourceIcaLaunchDirectives(reqData, token, requestWrapper);
            }

            tracer.WriteError("PnaResourcesLogic: requested launch type not recognized {0}", clientTypes.ToArrayString());
            throw new PnaResourcesException(UnsupportedClientTypeError);
        }

        /// <summary>
        /// Resolves the resource named in the request, verifies its subscription when subscriptions
        /// are enabled, builds launch settings and hands everything, with the controller context,
        /// to DoRadeLaunch.
        /// </summary>
        private PnaLaunchDirectives GetResourceRadeLaunchDirectives(PNAgentProtocol.TPNAgentResourceRequest reqData, WingAccessToken token, IRequestWrapper requestWrapper)
        {
            ResourceWrapper resource = PnaResourceUtilities.GetResource(requestWrapper, reqData.Resource);

            if (subscriptionUtils.SubscriptionsEnabled)
            {
                string userString = PnaResourceUtilities.GetUserStringFromAccessToken(token);
                subscriptionUtils.VerifyResourceHasSubscriptionIfRequired(resource, userString, requestWrapper);
            }

            LaunchSettings settings = Converter.GetLaunchSettings(requestWrapper, reqData);
            return PnaResourceUtilities.DoRadeLaunch(this.controllerContext, requestWrapper, resource, settings);
        }

        private PnaLaunchDirectives GetResourceIcaLaunchDirectives(PNAgentProtocol.TPNAgentResourceRequest reqData, WingAccessToken token, IRequestWrapper requestWrapper)
        {
            // The Resource value from the request is reduced to a resource id; a null or empty
            // result is reported to the client as AppRemovedError.
            string idString = PnaResourceUtilities.GetStoreFrontResourceId(reqData.Resource);
            if (string.IsNullOrEmpty(idString))
            {
                tracer.WriteWarning("PnaResourcesLogic: Failed to find valid id in launch request Resource value '{0}'", reqData.Resource);
                throw new PnaResourcesException(PnaErrorIds.AppRemovedError);
            }

            LaunchResult result;
            // Asks for the best ICA launch across sites using the launch settings, the current
            // time and IsLaunchable as the per-resource check. Any status other than Success is
            // reported as AppRemovedError, whatever the specific status was.
            LaunchUtilities.LaunchBestResultStatus status = LaunchUtilities.IcaLaunchBestResult(requestWrapper, idString, Converter.GetLaunchSettings(requestWrapper, reqData), SystemTime.Now, null, res => IsLaunchable(requestWrapper, res, token), out result);
            if (status != LaunchUtilities.LaunchBestResultStatus.Success)
            {
                tracer.WriteWarning("PnaResourcesLogic: Multi-site launch failure status: {0}", status);
                throw new PnaResourcesException(PnaErrorIds.AppRemovedError);
            }

            // Convert to response for transport to the client
            return PnaResourceUtilities.ConvertToIcaLaunchDirectives(result);
        }

        /// <summary>
        /// Always returns true; a resource can only be refused here by an exception from
        /// VerifyResourceHasSubscriptionIfRequired when subscriptions are enabled.
        /// </summary>
        private bool IsLaunchable(IRequestWrapper requestWrapper, ResourceWrapper resource, WingAccessToken token)
        {
            if (subscriptionUtils.SubscriptionsEnabled)
            {
                string userString = PnaResourceUtilities.GetUserStringFromAccessToken(token);
                subscriptionUtils.VerifyResourceHasSubscriptionIfRequired(resource, userString, requestWrapper);
            }

            return true;
        }

        /// <summary>
        /// Looks up the session named by Resource with IncludeActiveSessions set to false and
        /// launches it over ICA. Only ICA_30 is accepted here, so a request listing RADE alone
        /// fails with UnsupportedClientTypeError even though RADE is allowed for ordinary launches.
        /// </summary>
        private static PnaLaunchDirectives GetSessionLaunchDirectives(PNAgentProtocol.TPNAgentResourceRequest reqData, IRequestWrapper requestWrapper)
        {
            SessionParameters parameters = new SessionParameters { IncludeActiveSessions = false };
            ResourceWrapper session = SessionUtilities.FindSessionById(requestWrapper, reqData.Resource, parameters);

            LaunchSettings settings = Converter.GetLaunchSettings(requestWrapper, reqData);
            string[] clientTypes = reqData.ClientType ?? defaultClientTypes;
            if (clientTypes.Contains(ClientType.ICA_30.ToString()))
            {
                return PnaResourceUtilities.DoIcaLaunch(requestWrapper, session, settings);
            }

            tracer.WriteError("PnaResourcesLogic: requested launch type not recognized {0}", clientTypes.ToArrayString());
            throw new PnaResourcesException(UnsupportedClientTypeError);
        }

        /// <summary>
        /// Copies gateway state onto the wrapper only when the controller implements
        /// IGatewayStateHolder and holds a non-null state. In the other two cases the wrapper is
        /// left unchanged and only a verbose trace is written.
        /// </summary>
        private static void UpdateRequestGatewayState(IRequestWrapper requestWrapper, IGatewayStateHolder gatewayStateHolder)
        {
            if (gatewayStateHolder != null)
            {
                GatewayState gatewayState = gatewayStateHolder.GatewayState;
                if (gatewayState != null)
                {
                    tracer.WriteVerbose("PnaResourcesLogic: GatewayState found for request: '{0}'", gatewayState.SSLProxyHost);
                    requestWrapper.SetGateway(gatewayState);
                }
                else
                {
                    tracer.WriteVerbose("PnaResourcesLogic: No GatewayState specified for request");
                }
            }
            else
            {
                tracer.WriteVerbose("PnaResourcesLogic: Controller doesn't handle GatewayState specified for request");
            }
        }

        /// <summary>
        /// Performs the power off (Desktop/machine control)
        /// </summary>
        /// <param name="reqData">The request data.</param>
        /// <returns>Serialized specification of an empty response</returns>
        public string DesktopControl(MachineControlProtocol.TRequestPowerOffMachine reqData)
        {
            if (reqData == null)
            {
                throw new ArgumentNullException("reqData");
            }

            // Same mapping as GetLaunchDirectives: a PnaResourcesException passes through
            // untraced, and the other failures are converted with the operation name "desktop
            // control".
            try
            {
                string results = this.PerformDesktopControl(reqData);                
                return results;
            }
            catch (PnaResourcesException)
            {
                throw;
            }
            catch (AccessTokenException pte)
            {
                throw PnaAccessTokenExceptionHelper.HandleException(pte, "desktop control");
            }
            catch (FarmUnavailableException fe)
            {
                tracer.WriteError("PnaResourcesLogic: desktop control FarmUnavailableException, no more to try");
                throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError, fe);
            }
            catch (Exception exc)
            {
                throw PnaResourceUtilities.HandleException(exc, "desktop control");
            }
        }

        /// <summary>
        /// Resolves the machine by MachineName, verifies its subscription when subscriptions are
        /// enabled, refuses machines without power-off support, then runs PowerOff and turns its
        /// result into a response or a PNA error.
        /// </summary>
        private string PerformDesktopControl(MachineControlProtocol.TRequestPowerOffMachine reqData)
        {
            tracer.WriteInformation("PnaResourcesLogic: performing desktop control operation");

            // Invoke Wing API
            WingAccessToken token = this.webServerAccessToken ?? PnaResourceUtilities.GetAccessToken(reqData.Credentials.ToCredentials());
            // The supplied address is null when the request carries no ClientAddress element.
            IRequestWrapper requestWrapper = this.GetRequestWrapper(token, this.GetAddressString(reqData.ClientAddress), reqData.ClientName);

            // Get resource for desktop control operation
            ResourceWrapper resource = PnaResourceUtilities.GetResource(requestWrapper, reqData.MachineName);

            if (subscriptionUtils.SubscriptionsEnabled)
            {
                string userString = PnaResourceUtilities.GetUserStringFromAccessToken(token);
                subscriptionUtils.VerifyResourceHasSubscriptionIfRequired(resource, userString, requestWrapper);
            }

            // Checking support before calling PowerOff gives such machines
            // ResourceUnavailableError instead of a machine-control failure.
            if (!MachineControlUtilities.SupportsMachinePowerOff(resource.Resource))
            {
                tracer.WriteError("PnaResourcesLogic: desktop control cannot perform operation on resource {0}", resource.Id);
                throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError);
            }

            // Perform power-off operation
            string errorId;
            MachinePowerOffResult powerOffResult = MachineControlUtilities.PowerOff(requestWrapper, resource.Resource, null, out errorId);

            // Only Success produces a response, an empty marshalled power-off reply; Pending and
            // any unrecognised result type both become ResourceUnavailableError.
            switch (powerOffResult.PowerOffResultType)
            {
                case MachinePowerOffResult.ResultType.Success:
                    return machineControlProtocolMarshaller.MarshallMessageUTF8(new MachineControlProtocol.TResponsePowerOffMachine());
                case MachinePowerOffResult.ResultType.Pending:
                    // Note: This should never happen since the implementation perform the operation in a blocking manner
                    throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError);
                case MachinePowerOffResult.ResultType.Failure:
                    tracer.WriteError("PnaResourcesLogic: desktop control failed: {0}", powerOffResult.ErrorId);
                    // The out errorId is looked up in powerOffErrorLookup; for example an
                    // in-maintenance-mode id becomes WorkstationInMaintenanceError, and an id not
                    // in the table becomes CharlotteError.
                    string pnaErrorId = powerOffErrorLookup.GetOrDefault(errorId) ?? PnaErrorIds.CharlotteError;
                    throw new PnaResourcesException(pnaErrorId);
                default:
                    tracer.WriteError("PnaResourcesLogic: desktop control returned unexpected result type: {0}", powerOffResult.GetType().FullName);
                    throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError);
            }
        }

        /// <summary>
        /// Reconnects sessions
        /// </summary>
        /// <param name="reqData">The request data.</param>
        /// <returns>Litany of session resources as appdata</returns>
        public string SessionReconnect(TRequestReconnectSessionData reqData)
        {
            if (reqData == null)
            {
                throw new ArgumentNullException("reqData");
            }

            try
            {
                // Returns the marshalled session list; failures are mapped as in the other entry
                // points, using the name "session reconnect".
                return this.PerformSessionReconnect(reqData);
            }
            catch (PnaResourcesException)
            {
                throw;
            }
            catch (AccessTokenException pte)
            {
                throw PnaAccessTokenExceptionHelper.HandleException(pte, "session reconnect");
            }
            catch (FarmUnavailableException fe)
            {
                tracer.WriteError("PnaResourcesLogic: session reconnect FarmUnavailableException, no more to try");
                throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError, fe);
            }
            catch (Exception exc)
            {
                throw PnaResourceUtilities.HandleException(exc, "session reconnect");
            }
        }

        /// <summary>
        /// Builds the wrapper with no supplied client address but with the client name and device
        /// id, finds the user's sessions and returns them as one marshalled app data set.
        /// </summary>
        private string PerformSessionReconnect(TRequestReconnectSessionData reqData)
        {
            tracer.WriteInformation("PnaResourcesLogic: performing reconnect sessions operation");

            // Invoke Wing API
            WingAccessToken token = this.webServerAccessToken ?? PnaResourceUtilities.GetAccessToken(reqData.Credentials.ToCredentials());
            IRequestWrapper requestWrapper = this.GetRequestWrapper(token, null, reqData.ClientName, reqData.DeviceId);

            // Active sessions are included only if some SessionType entry equals "active" ignoring
            // case; for example {"disconnected", "Active"} gives true, and {"disconnected"} gives
            // false.
            bool includeActiveSessions = reqData.SessionType.Any(sessionType => Strings.EqualsIgnoreCase(sessionType, "active"));
            SessionParameters parameters = new SessionParameters { IncludeActiveSessions = includeActiveSessions };
            
            // This inner handler turns an unavailable farm into ResourceUnavailableError before
            // the outer handler sees it, so the original exception is not kept as the inner
            // exception here.
            try
            {
                QueryResult sessions = SessionUtilities.FindSessions(requestWrapper, parameters);

                // Transform the resources to appdata objects
                List<TAppData> sessionList = sessions.Resources.Select(ConvertSessionResourceToAppData).ToList();

                // Wrap the AppData objects in the right containers
                // ReSharper disable once PossibleNullReferenceException // We'll just let it throw a null ref exception if there's an issue

                TAppDataSet appDataSet = new TAppDataSet
                    {
                        AppDataList = sessionList
                    };

                // The response carries exactly one app data set holding every session found, in
                // the order the query returned them.
                TResponseReconnectSessionData response = new TResponseReconnectSessionData
                {
                    AppDataSet = new[] { appDataSet }
                };

                // Marshall results

                // ReSharper disable once PossibleNullReferenceException
                string serializedResults = nFuseProtocolMarshaller.MarshallMessageUTF8(response);

                return serializedResults;
            }
            catch (FarmUnavailableException)
            {
                throw new PnaResourcesException(PnaErrorIds.ResourceUnavailableError);
            }
        }

        /// <summary>
        /// Builds the app data entry for one session: type and data type "session", client type
        /// ica30, plus server type, host id (type and value) and session id taken from the
        /// resource.
        /// </summary>
        private static TAppData ConvertSessionResourceToAppData(Resource session)
        {
            TAppData appData = new TAppData
            {
                // ReSharper disable PossibleNullReferenceException // ResharperBug: Can't be null since exception would be thrown first
                type = "session",
                InName = session.GetId(),
                DataType = new TDataType { value = "session" },
                ClientType = new[] { "ica30" },
                ServerType = session.GetServerType(),
                HostId = new THostId { type = session.GetHostIdType(), HostId = session.GetHostId() },
                SessionId = session.GetSessionId()
            // ReSharper restore PossibleNullReferenceException
            };
            return appData;
        }

        /// <summary>
        /// Gets the allowed logon method.
        /// </summary>
        /// <returns>first logon method on configuration</returns>
        private static LogonMethodValue GetAllowedLogonMethod()
        {
            // An absent configuration section means prompt is the only logon method accepted.
            PnaResourcesSection configuration = ServiceLocation.GetInstanceOrDefault<PnaResourcesSection>();
            
            if (configuration == null)
            {
                // Backward compatibility
                return LogonMethodValue.prompt;
            }

            return configuration.LogonMethod;
        }

        /// <summary>
        /// Gets the request wrapper.
        /// </summary>
        /// <param name="reqData">The req data.</param>
        /// <param name="token">The token.</param>
        /// <returns>request wrapper for launch</returns>
        public IRequestWrapper GetRequestWrapperForLaunch(PNAgentProtocol.TPNAgentResourceRequest reqData, WingAccessToken token)
        {
            // ReSharper disable once PossibleNullReferenceException
            IRequestWrapper requestWrapper = this.GetRequestWrapper(token, reqData.ClientAddress, reqData.ClientName, reqData.ClientName);
            
            // attach client info specified as cookies to the request wrapper
            if (reqData.ClientCookie != null)
            {
                // Only cookies named Scope, compared ignoring case, are looked at, and their value
                // must match one of the two prelaunch scopes ignoring case. The constant's own
                // spelling is what gets set: a cookie value "$prelaunch$" sets "$PRELAUNCH$".
                // Other Scope values are ignored, and each matching cookie calls SetScope in
                // cookie order.
                foreach (PNAgentProtocol.TClientCookie cookie in reqData.ClientCookie)
                {
                    if (cookie.name.Equals(scopeCookieName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (cookie.ClientCookie.Equals(prelaunchScope, StringComparison.OrdinalIgnoreCase))
                        {
                            requestWrapper.SetScope(prelaunchScope);
                        }
                        else if (cookie.ClientCookie.Equals(anonymousPrelaunchScope, StringComparison.OrdinalIgnoreCase))
                        {
                            requestWrapper.SetScope(anonymousPrelaunchScope);
                        }
                    }
                }
            }

            return requestWrapper;
        }

        /// <summary>
        /// Gets the request wrapper.
        /// </summary>
        /// <param name="reqData">Enumeration request</param>
        /// <param name="token">The token.</param>
        /// <returns>request wrapper for enum</returns>
        public IRequestWrapper GetRequestWrapper(TRequestAppData reqData, WingAccessToken token)
        {
            // Unlike the launch path, a matching scope is passed on as received, so "$prelaunch$"
            // is set in lower case; a missing Scope element or any other value leaves the scope
            // unset.
            IRequestWrapper requestWrapper = this.GetRequestWrapper(token, this.GetAddressString(reqData.ClientAddress), reqData.ClientName);
            string cookieScope = reqData.Scope == null ? null : reqData.Scope.Scope;

            if (cookieScope != null)
            {
                if (cookieScope.Equals(prelaunchScope, StringComparison.OrdinalIgnoreCase) || cookieScope.Equals(anonymousPrelaunchScope, StringComparison.OrdinalIgnoreCase))
                {
                    requestWrapper.SetScope(cookieScope);
                }
            }
            
            return requestWrapper;
        }

        /// <summary>
        /// Gets the request wrapper.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="suppliedClientAddress">The supplied client address.</param>
        /// <param name="clientName">Name of the client.</param>
        /// <param name="deviceId">The device Id.</param>
        /// <returns>request wrapper for enum</returns>
        public IRequestWrapper GetRequestWrapper(WingAccessToken token, string suppliedClientAddress, string clientName,
                                                 string deviceId = null)
        {
            // Resolves a factory from the service locator on each call, creates the wrapper for
            // the token, then sets the detected address from the constructor and the supplied
            // address, client name and optional device id.
            IRequestWrapperFactory requestWrapperFactory = ServiceLocation.GetInstance<IRequestWrapperFactory>();
            IRequestWrapper requestWrapper = requestWrapperFactory.Create(token);
            requestWrapper.SetDetectedClientAddress(this.detectedClientAddress);
            requestWrapper.SetClientDeviceInfo(suppliedClientAddress, clientName, deviceId);
            return requestWrapper;
        }

        /// <summary>
        /// Unwraps the NFuse protocol address element, returning null when the element is absent.
        /// </summary>
        private string GetAddressString(NFuseProtocol.TClientAddress clientAddress)
        {
            if (clientAddress == null)
            {
                return null;
            }

            return clientAddress.ClientAddress;
        }

        /// <summary>
        /// Same unwrapping for the machine-control protocol's address type, also returning null
        /// when the element is absent.
        /// </summary>
        private string GetAddressString(MachineControlProtocol.TClientAddress clientAddress)
        {
            if (clientAddress == null)
            {
                return null;
            }

            return clientAddress.ClientAddress;
        }
    }
}
