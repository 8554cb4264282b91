/*
 * Resolves a published name to a server address over the NFuse protocol. Callers fill the input
 * properties, which have public setters and private getters, then call TransactImpl and read the
 * result properties, which have public getters and private setters. TransactImpl checks
 * integrated-auth capability, builds a TRequestAddress from the inputs and MPS service
 * capabilities, sends it, and hands the reply to ParseResponse. ParseResponse routes error replies
 * to the error handlers, then copies the server, SSL relay, CGP, ticket, session-sharing and
 * WebSocket values into the result properties. LaunchOverride and NameToResolve must be set before
 * TransactImpl runs.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using NFuseProtocol;
using Private.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {

    /// <summary>
    /// Inputs are write-only from outside and outputs are read-only from outside, so one instance
    /// carries a request in and its result out.
    /// </summary>
    public class AddressTransaction : NFuseAccessConditionTransaction {
        /// <summary>
        /// Retry delay placed in the error data when the server's RetryDelayHint is zero or
        /// negative.
        /// </summary>
        private const int defaultRetryDelayHint = 5;
        /// <summary>
        /// Fixed at construction and sent as the addresstype of the single TServerAddress element
        /// in every request.
        /// </summary>
        private readonly String addressType;

        /// <summary>
        /// TransactImpl reads LaunchOverride.AccessToken before anything else, so this must be
        /// non-null. The token itself may be null, which BuildRequest handles by sending no
        /// credentials.
        /// </summary>
        public LaunchOverride LaunchOverride { private get; set; }
        public String DeviceId { private get; set; }
        public String NameToResolve { private get; set; }
        public String ResourceFriendlyName { private get; set; }
        public String ClientName { private get; set; }
        public bool UseAlternateAddress { private get; set; }
        public bool IsNoLoadBias { private get; set; }
        public String ClientAddress { private get; set; }
        public String ClientAddressType { private get; set; }
        public NameValuePair[] ClientCookies { private get; set; }
        public ClientType ClientType { private get; set; }
        public String HostId { private get; set; }
        public String HostIdType { private get; set; }
        public String SessionId { private get; set; }
        public String RetryKey { private get; set; }
        /// <summary>
        /// This and the following properties are assigned only in ParseResponse.
        /// </summary>
        public String SessionSharingKey { get; private set; }
        public String ServerAddress { get; private set; }
        public XMLAddressType ServerAddressType { get; private set; }
        public String SslRelayAddress { get; private set; }
        public XMLAddressType SslRelayAddressType { get; private set; }
        public String TicketTag { get; private set; }
        public String CgpAddress { get; private set; }
        public XMLAddressType CgpAddressType { get; private set; }
        public String WebSocketPort { get; private set; }

        public AddressTransaction(IOConfig ioConfig, MPSService mpsService, String requestedAddressType) : base(ioConfig, mpsService) {
            this.addressType = requestedAddressType;
        }

        /// <summary>
        /// Order matters: the capability check uses the same token that is later sent with the
        /// request, and ParseResponse needs the reply from the send.
        /// </summary>
        public override void TransactImpl() {
            CheckIntegratedAuthCapability(LaunchOverride.AccessToken);
            var request = BuildRequest();
            var responseList = SendAndReceiveSingleNFuseMessage<TRequestAddress, TResponseAddress>(request, LaunchOverride.AccessToken);
            ParseResponse(responseList);
        }

        private TRequestAddress BuildRequest() {
            // Runs before any read of MPSService.Capabilities, both here and in
            // IsSessionSharingSupported, ChooseServerAddress and IsAddressSupported.
            CapabilitiesDiscoverer.discoverCapabilities(MPSService, ioConfig);

            var doc = new TRequestAddress();

            // A missing name fails before any request element is built.
            if (NameToResolve == null) {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }

            var name = new TName();
            // A session name is sent only when all three of HostId, HostIdType and SessionId are
            // set. For example, HostId and HostIdType with a null SessionId falls back to a plain
            // AppName.
            if (HostId != null && HostIdType != null && SessionId != null) {
                var hiD = new THostId { type = HostIdType, HostId = HostId };
                var sessionName = new TSessionName { InName = NameToResolve, HostId = hiD, SessionId = SessionId };
                name.SessionName = sessionName;
            } else {
                name.AppName = NameToResolve;
            }
            doc.Name = name;

            // A null ClientType leaves the element out of the request.
            if (ClientType != null) {
                doc.ClientType = ClientType.ToString();
            }
            // The client address is sent only when both the value and its type are present.
            if (ClientAddress != null && ClientAddressType != null) {
                var ca = new TClientAddress { addresstype = ClientAddressType, ClientAddress = ClientAddress };
                doc.ClientAddress = ca;
            }
            var sa = new TServerAddress { addresstype = addressType };
            doc.ServerAddress = sa;
            if (ClientCookies != null) {
                doc.ClientCookie =
                    ClientCookies.ConvertArray(cc => new TClientCookie() { name = cc.Name, ClientCookie = cc.Value });
            }
            // Flags are collected as strings and attached only if at least one applies.
            var flags = new List<string>();

            if (UseAlternateAddress) {
                flags.Add("alt-addr");
            }
            if (IsNoLoadBias) {
                // Request a high availability response from the Delivery component.  The Delivery component has a heuristic to pick a server
                // this flag turns it off, which is generally suitable for hosted deployments where availability IS of highest imprtance, but
                // should not be used in a bare metal deployment.
                flags.Add("no-load-bias");
            }
            if (MPSService.Capabilities.Contains(MPSServiceCapabilityType.ACCEPT_IPV6)) {
                // wapi client supports IPv6: delivery service must not skip IPv6 addresses while responding to ResolveAppName
                flags.Add("multi-addr");
            }
            // With no flags set, doc.Flags stays null, so the element is absent rather than empty.
            if (flags.Count > 0) {
                doc.Flags = flags.ToArray();
            }
            var accessToken = LaunchOverride.AccessToken;
            // A null token or a GuestToken sends the request without credentials.
            if ((accessToken != null) && !(accessToken is GuestToken)) {
                var serviceSupportsIntegratedAuthentication = MPSService.ConnectionConfig.IntegratedAuthentication;
                // Whether SIDs are included is decided per token by the base class.
                var credsIncludeSids = QueryServiceRequiresSids(accessToken);
                doc.Credentials =
                    AccessTokenConverter.accessTokenToNFuseCredentials(accessToken, serviceSupportsIntegratedAuthentication,
                                                                       credsIncludeSids);
            }
            if (RetryKey != null) {
                doc.RetryKey = RetryKey;
            }
            doc.DeviceId = DeviceId;
            doc.ClientName = ClientName;
            doc.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions);
            // IsSessionSharingSupported returns true only when LaunchOverride, its AccessToken and
            // AccountIdentity are all non-null. The initializer below dereferences all three.
            if (IsSessionSharingSupported()) {
                var sessionSettings = new TSessionSettings {
                    DomainName = accessToken.AccountIdentity.getAuthority(),
                    UserName = accessToken.AccountIdentity.getAccount(),
                    FarmName = LaunchOverride.PublisherName.toStringWithDefault(null),
                    AudioQuality = LaunchOverride.AudioQuality.toStringWithDefault(null),
                    ColorDepth = LaunchOverride.ColorDepth.toStringWithDefault(null),
                    EncryptionLevel = LaunchOverride.EncryptionLevel.toStringWithDefault(null)
                };
                sessionSettings.AudioQuality = LaunchOverride.AudioQuality.toStringWithDefault(null);
                sessionSettings.DisplaySize = LaunchOverride.DisplaySize.toStringWithDefault(null);
                // Boolean launch options are converted to ICA constant strings by
                // ICAConstants.boolToIcaConstant.
                sessionSettings.SpecialFolderRedirection =
                    ICAConstants.boolToIcaConstant(LaunchOverride.SpecialFolderRedirectionEnabled);
                sessionSettings.VirtualCOMPortEmulation =
                    ICAConstants.boolToIcaConstant(LaunchOverride.VirtualCOMPortEnabled);
                sessionSettings.COMPortMapping = ICAConstants.boolToIcaConstant(LaunchOverride.COMPortMappingEnabled);
                sessionSettings.ClientPrinterPortMapping =
                    ICAConstants.boolToIcaConstant(LaunchOverride.ClientPrinterPortMapping);
                sessionSettings.ClientPrinterSpooling =
                    ICAConstants.boolToIcaConstant(LaunchOverride.ClientPrinterSpooling);
                sessionSettings.TWIDisableSessionSharing = ICAConstants.boolToIcaConstant(LaunchOverride.TWIDisableSessionSharing);
                sessionSettings.EnableSessionSharing = ICAConstants.boolToIcaConstant(LaunchOverride.EnableSessionSharing);
                doc.SessionSettings = sessionSettings;
            }
            return doc;
        }

        /// <summary>
        /// The error branch runs before any address field is read from the reply.
        /// </summary>
        private void ParseResponse(TResponseAddress addressResponse) {
            if (addressResponse.ErrorId != null) {
                // For "retry-required", the delay, reason and key go into additionalData. For
                // example, RetryDelayHint 0 yields 5, and RetryDelayHint 12 yields 12.
                if (addressResponse.ErrorId.Equals("retry-required")) {
                    // Desktop end users should get the message that all workstations were busy instead
                    // of one that reflects the internal MPS architecture (i.e. "web service busy")
                    var additionalData = new Dictionary<string, object>();
                    var hint = defaultRetryDelayHint;
                    if (addressResponse.RetryDelayHint > 0) {
                        hint = addressResponse.RetryDelayHint;
                    }
                    additionalData["RetryDelayHint"] = hint;
                    additionalData["RetryReason"] = addressResponse.RetryReason;
                    additionalData["RetryKey"] = addressResponse.RetryKey;
                    HandleResponseError(addressResponse, additionalData);
                } else if (addressResponse.ErrorId.Equals("no-available-workstation") ||
                           addressResponse.ErrorId.Equals("connection-refused") ||
                           addressResponse.ErrorId.Equals("workstation-in-maintenance")) {
                    // The user-facing resource name prefers ResourceFriendlyName and falls back to
                    // NameToResolve. This branch also reads
                    // LaunchOverride.AccessToken.UserIdentity.
                    var resourceName = ResourceFriendlyName ?? NameToResolve;
                    handleResponseError(addressResponse, LaunchOverride.AccessToken.UserIdentity, resourceName);
                } else {
                    // Any other error id goes to the general handler with no extra data.
                    handleResponseError(addressResponse);
                }
            }

            // SslRelayAddress is cleared on every parse. SslRelayAddressType is written only when
            // a relay address is present.
            SslRelayAddress = null;
            var sslra = addressResponse.SSLRelayAddress;
            if (sslra != null) {
                SslRelayAddress = sslra.SSLRelayAddress;
                SslRelayAddressType = XMLAddressType.parse(sslra.addresstype);
            }

            // ChooseServerAddress throws when the reply holds no server address, so ServerAddress
            // is never assigned from an empty list.
            var serverAddress = ChooseServerAddress(addressResponse.ServerAddress);
            ServerAddress = serverAddress.ServerAddress;
            ServerAddressType = XMLAddressType.parse(serverAddress.addresstype);

            TicketTag = addressResponse.TicketTag;

            // CgpAddress and CgpAddressType are written only when the reply has a CGP element;
            // otherwise they keep their earlier values.
            if (addressResponse.CGPAddress != null) {
                CgpAddress = addressResponse.CGPAddress.CGPAddress;
                CgpAddressType = XMLAddressType.parse(addressResponse.CGPAddress.addresstype);
            }

            SessionSharingKey = addressResponse.SessionSharingKey;
            WebSocketPort = addressResponse.WebSocketPort;
        }
        
        /// <summary>
        /// Always returns the first entry. Extra entries and unsupported entries are only traced or
        /// logged, never used to pick a different address.
        /// </summary>
        private TServerAddress ChooseServerAddress(TServerAddress[] xmlServerAddressResponse) {
            if (xmlServerAddressResponse == null || xmlServerAddressResponse.Length == 0) {
                WingPrivateLogger.LogNoServerAddressReturned(ParsedTransaction.ObrotroServer);
                throw new InternalException("No ServerAddress provided in AddressTransaction");
            }

            var serverAddress = xmlServerAddressResponse[0]; // fallback if we can not course-correct for any reason

            // Log the fact that more than one address was returned in the response
            if (xmlServerAddressResponse.Length > 1) {
                WingTraceHelper.Tracer.WriteWarning("RequestAddress returned more than one server address");
                // The private log entry for multiple addresses is written only when the service
                // lacks ACCEPT_IPV6. The trace warning above is written in either case.
                if (!MPSService.Capabilities.Contains(MPSServiceCapabilityType.ACCEPT_IPV6)) {
                    WingPrivateLogger.LogMoreThanOneServerAddressReturned(ParsedTransaction.ObrotroServer);
                }
            }

            // Log the fact that any unsupported addresses were returned in the response
            if (xmlServerAddressResponse.Any(a => !IsAddressSupported(a))) {
                var unsupportedAddresses= 
                    from addr in xmlServerAddressResponse where !IsAddressSupported(addr) 
                    select string.Format("{0}({1})", addr.ServerAddress, addr.protocol);
                var unsupportedAddressList = string.Join(" ", unsupportedAddresses.ToArray());
                WingPrivateLogger.LogUnsupportedAddressesReturned(ParsedTransaction.ObrotroServer, unsupportedAddressList);
            }

            return serverAddress;
        }

        /// <summary>
        /// A null, empty or "ipv4" protocol is always supported. "ipv6" is supported only when the
        /// service has ACCEPT_IPV6. Any other protocol value is unsupported; for example, "ipv6"
        /// without the capability returns false.
        /// </summary>
        private bool IsAddressSupported(TServerAddress addr) {
            bool ipV6Supported = MPSService.Capabilities.Contains(MPSServiceCapabilityType.ACCEPT_IPV6);
            var protocolIsNotSpecified = String.IsNullOrEmpty(addr.protocol) || addr.protocol == "ipv4";
            var protocolIsIPV6 = addr.protocol == "ipv6";
            if (! protocolIsNotSpecified) {
                return protocolIsIPV6 && ipV6Supported;
            }
            return true;
        }

        /// <summary>
        /// Requires the SESSION_SHARING capability, client type ICA_30, and a non-null
        /// LaunchOverride, AccessToken and AccountIdentity. The null checks come last, after the
        /// capability and client-type tests.
        /// </summary>
        private bool IsSessionSharingSupported() {
            var sharingSupported = MPSService.Capabilities.Contains(MPSServiceCapabilityType.SESSION_SHARING)
                                   && ClientType.ICA_30.Equals(ClientType)
                                   && (LaunchOverride != null) && (LaunchOverride.AccessToken != null)
                                   && (LaunchOverride.AccessToken.AccountIdentity != null);
            return sharingSupported;
        }
    }
}
