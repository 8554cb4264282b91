/*
 * Exposes one configured farm of MPS XML services as a set of operations: token checks and SID
 * lookup, account lookup, password change, session reconnect, disconnect and logoff, launch
 * address, launch reference and ticket requests, desktop assignment and power-off, published-item,
 * detail and icon enumeration, and subscription actions. Most operations take a selector from the
 * service pool built in the constructor, build a transaction against the service it offers and
 * call Transact. On failure they mark that service failed or tried and ask again, throwing
 * SourceUnavailableException when the selector returns null. IOConfig and the client-type settings
 * computed once in the constructor are shared by every transaction.
 */
namespace com.obrotro.wing.core.mpssourceimpl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.config;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.core.xmlclient;
    using com.obrotro.wing.core.xmlclient.transactions;
    using com.obrotro.wing.core.xmlclient.transactions.admin;
    using com.obrotro.wing.core.xmlclient.transactions.nfuse;
    using com.obrotro.wing.core.xmlclient.transactions.machinecontrol;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.core.xmlclient.util;
    using com.obrotro.wing.types;
    using com.obrotro.wing.util;
    using com.obrotro.wing.util.serviceselector;
    using Private.Logging;

    using SubscriptionAction = com.obrotro.wing.types.SubscriptionAction;
    using SubscriptionState = com.obrotro.wing.types.SubscriptionState;

    using SourceIOException = com.obrotro.wing.SourceIOException;
    using SourceUnavailableException = com.obrotro.wing.SourceUnavailableException;

    using Obrotro.DeliveryServices.WingImpl.Adaptors;
    using Obrotro.DeliveryServices.CoreUtilities;

    /// <summary>
    /// Each call creates its own selector, transaction and checker objects, and every field is
    /// readonly, so the only member of the facade that changes after construction is the IOConfig
    /// property, which Dispose clears.
    /// </summary>
    public class MPSFarmFacade
    {
        /// <summary>
        /// The maximum number of apps to ask for details of in a single find published item details request.
        /// </summary>
        public static readonly int MAX_APPNAMES_PER_REQUEST = 10;

        /// <summary>
        /// Added to the requested client types, on top of clientTypeStrings, only for services that
        /// report WILDCARD_CLIENT_TYPES, both in the no-details enumeration and in the details
        /// lookup; the icon requests never add it.
        /// </summary>
        private const string AllApplicationsClientTypePattern = "application/*";

        private readonly MPSFarmConfig farmConfig;
        private readonly GlobalConfiguration globalConfig;
        private readonly ServicePool<MPSService> servicePool;
        /// <summary>
        /// Client type names sent with every applist request, built once in the constructor;
        /// "content" is always the last entry whatever client types are configured.
        /// </summary>
        private readonly string[] clientTypeStrings;
        /// <summary>
        /// True only when ICA_30 is configured. Reconnect and disconnect check it and, when it is
        /// false, return an empty set or false without contacting any service.
        /// </summary>
        private readonly bool allowSessionTransactions;
        /// <summary>
        /// True when RADE is configured; it makes the no-details enumeration also ask for the
        /// rade-offline-mode attribute.
        /// </summary>
        private readonly bool streaming;

        /// <summary>
        /// Network settings passed to every transaction and capability discovery; set in the
        /// constructor and set back to null by Dispose.
        /// </summary>
        private IOConfig IOConfig
        {
            get;
            set;
        }

        public MPSFarmFacade(MPSFarmConfig farmConfig, GlobalConfiguration globalConfig, StaticEnvironmentAdaptor env)
        {
            if (farmConfig == null)
            {
                throw new ArgumentNullException("farmConfig");
            }

            if (globalConfig == null)
            {
                throw new ArgumentNullException("globalConfig");
            }

            if (env == null)
            {
                throw new ArgumentNullException("env");
            }

            this.farmConfig = farmConfig;
            this.globalConfig = globalConfig;

            // Copied into a list so Contains and Count can be used; the three derived values below
            // all come from this list.
            List<ClientType> clientList = new List<ClientType>(globalConfig.ClientTypes);

            List<string> types;
            // An RDP-only configuration is the one case that requests "rdp". Otherwise RDP is
            // folded into "ica30". Examples: {RDP} gives rdp, content; {RDP, RADE} gives ica30,
            // rade, content; {ICA_30} gives ica30, content; an empty list gives only content.
            if (clientList.Contains(ClientType.RDP) && (clientList.Count == 1))
            {
                types = new List<string> { "rdp" };
            }
            else
            {
                types = new List<string>();
                if (clientList.Contains(ClientType.ICA_30) || clientList.Contains(ClientType.RDP))
                {
                    types.Add("ica30");
                }

                if (clientList.Contains(ClientType.RADE))
                {
                    types.Add("rade");
                }
            }

            types.Add("content");

            this.clientTypeStrings = types.ToArray();
            // RDP does not count here: {RDP, RADE} requests ica30 applications yet leaves
            // allowSessionTransactions false, because ICA_30 itself is not in the list.
            this.allowSessionTransactions = clientList.Contains(ClientType.ICA_30);
            this.streaming = clientList.Contains(ClientType.RADE);

            // Any ArgumentException raised while building IOConfig, a service or the pool is
            // turned into a ConfigurationException naming the farm, so invalid timeouts or
            // connection settings surface as a configuration error rather than an argument error.
            try
            {
                this.IOConfig = new IOConfig(globalConfig.NetworkTimeoutMillis, globalConfig.NetworkConnectTimeoutMillis, globalConfig.RequestLimitCount, globalConfig.SocketPooling, globalConfig.NumberOfPooledSockets, env);
                // With no connections configured only IOConfig is created and servicePool keeps
                // its default null value.
                if (farmConfig.Connections.Count > 0)
                {
                    var services = farmConfig.Connections.Select(c => (MPSService)new MPSServiceImpl(c));
                    // UseLoadBalancing selects the LOADBALANCED selector type and otherwise
                    // ORDERED; the two bypass durations go to the pool, which applies them to
                    // services that are reported as failed.
                    var selType = farmConfig.UseLoadBalancing ? ServiceSelectorType.LOADBALANCED : ServiceSelectorType.ORDERED;
                    this.servicePool = new ServicePool<MPSService>(selType, services, farmConfig.FailedServerBypassDuration, farmConfig.AllFailedBypassDuration);
                }
            }
            catch (ArgumentException)
            {
                throw new ConfigurationException(MPSSourceLocaliser.GetInvalidFarmConfigMessage(farmConfig.Name));
            }
        }

        /// <summary>
        /// Uses the validate-credentials transaction on services that support it and otherwise an
        /// applist request, so the validity may report that the password is close to expiry.
        /// Services are tried in turn by CheckAccessTokenImpl; the name string only labels trace
        /// messages.
        /// </summary>
        public AccessTokenValidity CheckAccessTokenWithExpiry(AccessToken accessToken)
        {
            return this.CheckAccessTokenImpl(new MPSAccessTokenCheckWithExpiry("checkAccessTokenWithExpiry", accessToken, this));
        }

        /// <summary>
        /// Validates the credentials and copies the user and group SIDs from the response into the
        /// token. A service lacking either needed capability makes the checker throw WireException,
        /// so CheckAccessTokenImpl marks it failed and moves to the next one.
        /// </summary>
        public AccessTokenValidity CheckAccessTokenWithAccountInfo(SIDBasedToken accessToken)
        {
            return this.CheckAccessTokenImpl(new MPSAccessTokenCheckWithAccountInfo("checkAccessTokenWithAccountInfo", accessToken, this));
        }

        /// <summary>
        /// Fill in missing user identity and security info.
        /// </summary>
        /// <param name="token">Token needing info filled in. Will have the SIDs filled in on success</param>
        /// <returns>Validity information</returns>
        /// <exception cref="ArgumentException">thrown if non SID bearing token type is passed in</exception>
        public AccessTokenValidity GetFillInUserIdentityInfo(SIDBasedToken token)
        {
            // Rejected before any request is made. Other SIDBasedToken kinds get the user-identity
            // transaction, where a UserNotFound status comes back as a FAILED validity instead of
            // an exception.
            if (token is PasswordBasedToken)
            {
                throw new System.ArgumentException("PasswordBasedToken cannot be used with this method. Use checkAccessTokenWithAccountInfo instead");
            }

            return this.CheckAccessTokenImpl(new FillInUserIdentityInfo("FillInUserIdentityInfo", token, this));
        }

        /// <summary>
        /// Returns account information for the supplied accounts
        /// </summary>
        /// <param name="accountInfos">Accounts to get information about</param>
        /// <returns>Account information retrieved from the farm</returns>
        public Dictionary<AccountInformation, FullAccountInfo> GetFullAccountInfo(IEnumerable<AccountInformation> accountInfos)
        {
            // Retries across services until one returns a non-null account map. A 405 or
            // bad-request wire error marks the service tried, other wire errors mark it failed,
            // and every status exception marks it tried; all of these go on to the next service.
            var selector = GetServiceSelector();
            MPSService mpsService = null;
            Dictionary<AccountInformation, FullAccountInfo> accountInfoMap = null;
            AccountInfoTransaction transaction = null;

            while (accountInfoMap == null)
            {
                try
                {
                    mpsService = selector.getService();
                    if (mpsService != null)
                    {
                        // All requested accounts go to the service in a single request.
                        transaction = new AccountInfoTransaction(this.IOConfig, mpsService, null, accountInfos);
                        transaction.Transact();
                        var address = mpsService.ConnectionConfig.Address;
                        // Accounts the service could not look up are only logged; they do not stop
                        // the map from being returned.
                        LogAccountLookupErrors(transaction, address);
                        accountInfoMap = transaction.FullAccountInfoMap;
                    }
                    else
                    {
                        WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                        throw new SourceUnavailableException("No XML services available.");
                    }
                }
                catch (WireException we)
                {
                    // transaction is from this attempt when its constructor succeeded, otherwise
                    // it is null or still holds the previous attempt's transaction.
                    we.logException(transaction);
                    WingTraceHelper.LaunchTracer.WriteError("GetFullAccountInfo - WireException: {0}", we.Message);
                    if (we.isEqual(WireException.ErrorId_HttpErrorPacket405) || we.isEqual(WireException.ErrorId_CharlotteErrorBadRequest))
                    {
                        // This service does not understand some part of the request. Try the next one in the list to see if it understands.
                        selector.markTried(mpsService);
                    }
                    else
                    {
                        selector.markFailed(mpsService);
                    }
                }
                catch (TransactionStatusException tse)
                {
                    WingTraceHelper.LaunchTracer.WriteError("GetFullAccountInfo - TransactionStatusException: {0}", tse.Message);
                    tse.logException(transaction, null);
                    // No status is treated specially here: each one marks the service tried and
                    // the loop asks for the next.
                    selector.markTried(mpsService);
                }
            }

            return accountInfoMap;
        }

        /// <summary>
        /// Builds one log entry for all failed lookups. Each failure is an object array whose
        /// elements 2 and 3 become a line "element2 (element3)"; the list starts with a newline and
        /// ends with a blank line. A null service address is logged as an empty string. Nothing is
        /// logged when there are no failures.
        /// </summary>
        private static void LogAccountLookupErrors(AccountInfoTransaction accountInfoTransaction, ServiceAddress serviceAddress)
        {
            var failures = accountInfoTransaction.LookupFailures;
            if (failures.Count == 0)
            {
                return;
            }

            var accountList = new System.Text.StringBuilder(Environment.NewLine);
            foreach (Object[] entry in failures)
            {
                accountList.Append(entry[2]);
                accountList.Append(" (");
                accountList.Append(entry[3]);
                accountList.AppendLine(")");
            }
            accountList.AppendLine();

            string address = (serviceAddress == null) ? "" : serviceAddress.ToString();
            WingPrivateLogger.LogFailedToRetrieveAccountInfo(address, accountList.ToString());
        }

        /// <summary>
        /// Retry loop shared by every checker strategy. The checker makes one attempt per service;
        /// wire errors mark the service failed and CharlotteErrorUnspecified marks it tried, both
        /// leading to the next service. Any other status goes to the checker, whose returned
        /// validity ends the loop or whose exception propagates. When the selector runs dry the
        /// last failure becomes the inner exception of SourceUnavailableException.
        /// </summary>
        public AccessTokenValidity CheckAccessTokenImpl(MPSAccessTokenChecker checker)
        {
            AccessTokenValidity validity = null;
            Exception lastException = null;
            var selector = GetServiceSelector();
            MPSService mpsService = null;

            while (validity == null)
            {
                try
                {
                    mpsService = selector.getService();
                    if (mpsService != null)
                    {
                        // CheckAccess must return a non-null validity on success; a null result
                        // would send the loop back to getService for another attempt.
                        validity = checker.CheckAccess(mpsService);
                    }
                    else
                    {
                        WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                        throw new SourceUnavailableException(MPSSourceLocaliser.GetAllXmlServicesFailedMessage(farmConfig.Name), lastException);
                    }
                }
                catch (WireException we)
                {
                    WingTraceHelper.LaunchTracer.WriteError(checker.MethodName + " - WireException: " + we.Message);
                    lastException = we;
                    selector.markFailed(mpsService);
                    // GetLastTransaction gives the log the request built inside the checker by the
                    // attempt that just failed.
                    LogException(checker.GetLastTransaction(), we, MPSSourceLocaliser.GetXmlServiceFailed());
                }
                catch (TransactionStatusException tse)
                {
                    WingTraceHelper.LaunchTracer.WriteError(checker.MethodName + " - TransactionStatusException: " + tse.Message);
                    // CharlotteErrorUnspecified is the only status retried on another service;
                    // every other status is final for this check.
                    if (tse.isEqual("CharlotteErrorUnspecified"))
                    {
                        lastException = tse;
                        selector.markTried(mpsService);
                        LogException(checker.GetLastTransaction(), tse, MPSSourceLocaliser.GetXmlServiceTried());
                    }
                    else
                    {
                        validity = checker.CatchTransactionStatusException(tse);
                    }
                }
            }

            // Reached only after a validity was produced, so tried marks are cleared on success;
            // when an exception escapes the loop this line is skipped.
            selector.clearTriedServices();
            return validity;
        }

        /// <summary>
        /// Strategy for one kind of token check. CheckAccess makes a single attempt on one service,
        /// CatchTransactionStatusException turns a status the retry loop will not retry into a
        /// validity, and GetLastTransaction exposes the transaction of the latest attempt for
        /// logging. The facade reference gives access to its IOConfig and client type strings.
        /// </summary>
        public abstract class MPSAccessTokenChecker
        {
            protected MPSFarmFacade facade;

            internal MPSAccessTokenChecker(string methodName, AccessToken token, MPSFarmFacade facade)
            {
                this.MethodName = methodName;
                this.AccessToken = token;
                this.facade = facade;
            }

            internal string MethodName { get; private set; }

            internal AccessToken AccessToken { get; private set; }

            internal abstract AccessTokenValidity CheckAccess(MPSService service);

            internal abstract AccessTokenValidity CatchTransactionStatusException(TransactionStatusException tse);
            
            internal abstract ParsedTransaction GetLastTransaction();
        }

        /// <summary>
        /// Base check that treats a successful applist request for all server types as proof that
        /// the token is valid; the app data that comes back is not read.
        /// </summary>
        private class MPSAccessTokenCheck : MPSAccessTokenChecker
        {
            private ApplistTransaction defaultsTransaction;

            internal MPSAccessTokenCheck(string methodName, AccessToken token, MPSFarmFacade facade)
                : base(methodName, token, facade)
            {
            }

            /// <summary>
            /// Returns the applist transaction from the latest CheckAccess, or null before the
            /// first call.
            /// </summary>
            internal override ParsedTransaction GetLastTransaction()
            {
                return this.defaultsTransaction;
            }

            internal override AccessTokenValidity CheckAccess(MPSService service)
            {
                this.defaultsTransaction = new ApplistTransaction(facade.IOConfig, AccessToken, service);
                // Uses the facade's configured client type strings, the same set that enumeration
                // requests.
                defaultsTransaction.RequestedClientTypes.AddRange(facade.clientTypeStrings);
                defaultsTransaction.ServerType = "all";
                defaultsTransaction.Transact();

                return new AccessTokenValidity(AccessTokenValidationResult.SUCCESS);
            }

            /// <summary>
            /// Maps the status through AccessStatusConverter. FAILED_SECRET_EXPIRED also marks a
            /// password token expired before returning; a status the converter cannot map gives
            /// null, which is logged and thrown as SourceIOException.
            /// </summary>
            internal override AccessTokenValidity CatchTransactionStatusException(TransactionStatusException tse)
            {
                var result = AccessStatusConverter.convertToCode(tse);
                if (result == AccessTokenValidationResult.FAILED_SECRET_EXPIRED)
                {
                    SetPasswordExpired(this.AccessToken);
                }

                if (result == null)
                {
                    WingPrivateLogger.LogConversionFailed(tse);
                    throw new SourceIOException(tse);
                }

                return new AccessTokenValidity(result);
            }
        }

        /// <summary>
        /// Adds password-expiry information when the service supports separate credential
        /// validation; otherwise it falls back to the applist check of its base class.
        /// </summary>
        private class MPSAccessTokenCheckWithExpiry : MPSAccessTokenCheck
        {
            /// <summary>
            /// Kept for GetLastTransaction; stays null when CheckAccess took the applist fallback.
            /// </summary>
            private ValidateCredentialsTransaction credentialsTransaction;

            internal MPSAccessTokenCheckWithExpiry(string methodName, AccessToken token, MPSFarmFacade facade)
                : base(methodName, token, facade)
            {
            }

            internal override ParsedTransaction GetLastTransaction()
            {
                return this.credentialsTransaction;
            }

            /// <summary>
            /// Example: ShowPasswordExpiryWarning true with DaysUntilPasswordExpiry 3 gives
            /// SUCCESS_IN_EXPIRY_PERIOD with the warning flag set and 3 days; with the flag false
            /// the result is plain SUCCESS, still carrying the transaction's day count.
            /// </summary>
            internal static AccessTokenValidity FetchTransactionOutput(ValidateCredentialsTransaction transaction)
            {
                var showWarning = transaction.ShowPasswordExpiryWarning;
                var resultCode = showWarning ? AccessTokenValidationResult.SUCCESS_IN_EXPIRY_PERIOD : AccessTokenValidationResult.SUCCESS;
                var validity = new AccessTokenValidity(resultCode)
                {
                    IsPasswordWarningRequired = showWarning,
                    DaysUntilPasswordExpiry = transaction.DaysUntilPasswordExpiry
                };

                return validity;
            }

            /// <summary>
            /// Checks whether the supplied token is valid, that is, whether the farm recognises
            /// the credentials found in the token. If the service does not support the extended
            /// transaction then the call is proxied to MPSFarmFacade.MPSAccessTokenCheck.checkAccess.
            ///
            /// <invariants>check_access( service ) uses validate-credentials iff the
            /// extended capability is present in service otherwise use applist.</invariants>
            /// </summary>
            /// <param name="service">The service to probe for the access token's validity</param>
            /// <returns>a validity status for this access token</returns>
            internal override AccessTokenValidity CheckAccess(MPSService service)
            {
                // Capabilities are discovered per service on each attempt, so the fallback
                // decision is made again for each service the retry loop tries.
                var capabilities = CapabilitiesDiscoverer.discoverCapabilities(service, facade.IOConfig);
                if (!capabilities.Contains(MPSServiceCapabilityType.SEPARATE_CREDENTIALS_VALIDATION))
                {
                    return base.CheckAccess(service);
                }

                this.credentialsTransaction = new ValidateCredentialsTransaction(facade.IOConfig, AccessToken, service);

                try
                {
                    credentialsTransaction.Transact();
                    return FetchTransactionOutput(credentialsTransaction);
                }
                catch (TransactionStatusException tse)
                {
                    // NotLicensed is answered here with FAILED_NOT_LICENSED after logging the
                    // token's user identity; every other status is rethrown for
                    // CheckAccessTokenImpl to retry or pass to CatchTransactionStatusException.
                    if (tse.isEqual("NotLicensed"))
                    {
                        var upn = AccessToken.UserIdentity;
                        WingPrivateLogger.LogLicenseFailedAtLogin(upn);
                        return new AccessTokenValidity(AccessTokenValidationResult.FAILED_NOT_LICENSED);
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Supplies client address fields for transactions that accept them.
        /// TrustClientSuppliedAddresses is passed to DeviceInfo.getAddress, which chooses the
        /// address. Returns false with both outputs null when there is no address or its type has
        /// no XMLAddressType conversion, and callers then leave their address fields unset.
        /// </summary>
        private bool TryGetClientAddressData(DeviceInfo devInfo, out string clientAddressString, out string clientAddressTypeString)
        {
            clientAddressString = null;
            clientAddressTypeString = null;
            var trustAddress = this.globalConfig.TrustClientSuppliedAddresses;
            var clientAddress = devInfo.getAddress(trustAddress);
            if (clientAddress == null)
            {
                return false;
            }

            var type = XMLAddressType.convert(clientAddress.getType());
            if (type == null)
            {
                return false;
            }

            clientAddressString = clientAddress.ToString();
            clientAddressTypeString = type.ToString();
            return true;
        }
        /// <summary>
        /// Requires both SEPARATE_CREDENTIALS_VALIDATION and USER_IDENTITY and, unlike its base
        /// class, has no applist fallback. It is built only by CheckAccessTokenWithAccountInfo,
        /// whose SIDBasedToken parameter keeps the cast further down valid.
        /// </summary>
        private class MPSAccessTokenCheckWithAccountInfo : MPSAccessTokenCheckWithExpiry
        {
            /// <summary>
            /// A separate field from the base class's private one of the same name, which is why
            /// GetLastTransaction is overridden again to return this one.
            /// </summary>
            private ValidateCredentialsTransaction credentialsTransaction;

            public MPSAccessTokenCheckWithAccountInfo(string methodName, AccessToken token, MPSFarmFacade facade)
                : base(methodName, token, facade)
            {
            }

            internal override ParsedTransaction GetLastTransaction()
            {
                return this.credentialsTransaction;
            }

            internal override AccessTokenValidity CheckAccess(MPSService service)
            {
                var capabilities = CapabilitiesDiscoverer.discoverCapabilities(service, facade.IOConfig);
                if (!capabilities.Contains(MPSServiceCapabilityType.SEPARATE_CREDENTIALS_VALIDATION) || !capabilities.Contains(MPSServiceCapabilityType.USER_IDENTITY))
                {
                    // Throwing WireException instead of returning a validity makes
                    // CheckAccessTokenImpl mark this service failed and try another. The message
                    // names USER_IDENTITY even when the credentials capability is the one that is
                    // missing.
                    throw new WireException(WireException.ErrorId_CapabilityNotSupported, new object[] { MPSServiceCapabilityType.USER_IDENTITY.ToString() });
                }

                this.credentialsTransaction = new ValidateCredentialsTransaction(facade.IOConfig, AccessToken, service);

                AccessTokenValidity result;
                try
                {
                    // Asking for user-identity makes the response carry the user and group SIDs
                    // that are copied into the token below.
                    credentialsTransaction.DesiredInfo = "user-identity";
                    credentialsTransaction.Transact();
                    result = FetchTransactionOutput(credentialsTransaction);

                    // The token is changed only after Transact and FetchTransactionOutput have
                    // succeeded, so a failed attempt leaves its existing SIDs as they were.
                    var sidToken = (SIDBasedToken)AccessToken;
                    sidToken.UserSid = credentialsTransaction.UserSID;
                    sidToken.GroupSids = credentialsTransaction.UserGroupSIDs.ToArray();
                }
                catch (TransactionStatusException tse)
                {
                    if (tse.isEqual("NotLicensed"))
                    {
                        var upn = AccessToken.UserIdentity;
                        WingPrivateLogger.LogLicenseFailedAtLogin(upn);
                        return new AccessTokenValidity(AccessTokenValidationResult.FAILED_NOT_LICENSED);
                    }

                    // UserNotFound is logged with the transaction and then rethrown;
                    // CheckAccessTokenImpl passes it to the inherited
                    // CatchTransactionStatusException, which converts it through
                    // AccessStatusConverter.
                    if (tse.isEqual("UserNotFound"))
                    {
                        tse.logException(credentialsTransaction);
                    }

                    throw;
                }

                return result;
            }
        }

        /// <summary>
        /// Fills in the SIDs of a token with the user-identity transaction alone, with no
        /// credential validation and no expiry details in the result.
        /// </summary>
        private class FillInUserIdentityInfo : MPSAccessTokenCheck
        {
            /// <summary>
            /// The same token as the AccessToken property, kept with its SIDBasedToken type so the
            /// SIDs can be set without a cast.
            /// </summary>
            private readonly SIDBasedToken SIDtoken;
            private UserIdentityTransaction userIdentityTransaction;

            internal FillInUserIdentityInfo(string methodName, SIDBasedToken token, MPSFarmFacade facade)
                : base(methodName, token, facade)
            {
                SIDtoken = token;
            }

            internal override ParsedTransaction GetLastTransaction()
            {
                return this.userIdentityTransaction;
            }

            /// <summary>
            /// Trace for UserNotFound: CheckAccess logs it and rethrows, CheckAccessTokenImpl sees
            /// it is not CharlotteErrorUnspecified and calls this method, and it becomes a FAILED
            /// validity instead of an exception. Other statuses go to the base conversion.
            /// </summary>
            internal override AccessTokenValidity CatchTransactionStatusException(TransactionStatusException tse)
            {
            if (tse.isEqual("UserNotFound"))
                {
                    return new AccessTokenValidity(AccessTokenValidationResult.FAILED);
                }

                return base.CatchTransactionStatusException(tse);
            }

            internal override AccessTokenValidity CheckAccess(MPSService service)
            {
                var capabilities = CapabilitiesDiscoverer.discoverCapabilities(service, facade.IOConfig);
                // A missing USER_IDENTITY capability raises WireException, so the retry loop marks
                // this service failed and tries another.
                if (!capabilities.Contains(MPSServiceCapabilityType.USER_IDENTITY))
                {
                    throw new WireException(WireException.ErrorId_CapabilityNotSupported, new object[] { MPSServiceCapabilityType.USER_IDENTITY.ToString() });
                }

                this.userIdentityTransaction = new UserIdentityTransaction(facade.IOConfig, AccessToken, service);

                try
                {
                    userIdentityTransaction.DesiredInfo = "user-identity";
                    userIdentityTransaction.Transact();

                    // The SIDs are set only after Transact succeeds, and the result is plain
                    // SUCCESS.
                    SIDtoken.UserSid = userIdentityTransaction.UserSID;
                    SIDtoken.GroupSids = userIdentityTransaction.UserGroupSIDs.ToArray();
                    return new AccessTokenValidity(AccessTokenValidationResult.SUCCESS);
                }
                catch (TransactionStatusException tse)
                {
                    if (tse.isEqual("NotLicensed"))
                    {
                        var upn = AccessToken.UserIdentity;
                        WingPrivateLogger.LogLicenseFailedAtLogin(upn);
                        return new AccessTokenValidity(AccessTokenValidationResult.FAILED_NOT_LICENSED);
                    }

                    if (tse.isEqual("UserNotFound"))
                    {
                        tse.logException(userIdentityTransaction);
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Changes a password
        /// </summary>
        /// <param name="token">Token with the (soon to be) old password. If successful, will be changed to new password.</param>
        /// <param name="oldPassword">The old password, should match the one in the token</param>
        /// <param name="newPassword">The new password</param>
        /// <returns>A ChangePasswordResult describing the result of the call</returns>
        public ChangePasswordResult ChangePassword(AccessToken token, string oldPassword, string newPassword)
        {
            // Makes one attempt on the first service the selector offers, with no retry and no
            // marking of that service. Wire errors are rethrown as SourceIOException, and known
            // status codes become result values; only an unrecognised status is logged with the
            // transaction.
            ChangePasswordResult result;
            var selector = GetServiceSelector();
            ChangePasswordTransaction transaction = null;
            try
            {
                // Both checks return USER_OR_OLD_INVALID without contacting a service: only a
                // PasswordBasedToken whose password equals oldPassword, compared as exact ordinal
                // strings, goes on to the request.
                if (!(token is PasswordBasedToken))
                {
                    return ChangePasswordResult.USER_OR_OLD_INVALID;
                }

                if (((PasswordBasedToken)token).Password != oldPassword)
                {
                    return ChangePasswordResult.USER_OR_OLD_INVALID;
                }

                var mpsService = selector.getService();
                if (mpsService != null)
                {
                    // The transaction is given the service's connection configuration rather than
                    // the service object.
                    transaction =
                        new ChangePasswordTransaction(this.IOConfig, token, oldPassword, newPassword, mpsService.ConnectionConfig);

                    transaction.Transact();
                    result = ChangePasswordResult.SUCCESS;

                    // After success the token takes the new password only if it implements
                    // ChangeableSecretToken; any other token keeps the old one.
                    var ctok = token as ChangeableSecretToken;
                    if (ctok != null)
                    {
                        ctok.setSecret(newPassword);
                    }
                }
                else
                {
                    throw new SourceUnavailableException("No XML services available.");
                }
            }
            catch (WireException we)
            {
                we.logException(transaction);
                WingTraceHelper.LaunchTracer.WriteError("ChangePassword - WireException: {0}", we.Message);
                throw new SourceIOException(we);
            }
            catch (TransactionStatusException tse)
            {
                WingTraceHelper.LaunchTracer.WriteError("ChangePassword - TransactionStatusException: {0}", tse.Message);
                // Example: ChangePasswordNewInvalid returns NEW_INVALID without logging, while a
                // status not listed here returns UNKNOWN_FAILURE and is logged with the
                // transaction.
                if (tse.isEqual("ChangePasswordOldInvalid"))
                {
                    result = ChangePasswordResult.USER_OR_OLD_INVALID;
                }
                else if (tse.isEqual("ChangePasswordNewInvalid"))
                {
                    result = ChangePasswordResult.NEW_INVALID;
                }
                else if (tse.isEqual("ChangePasswordConsistencyCheck"))
                {
                    result = ChangePasswordResult.FAILED_CONSISTENCY_CHECK;
                }
                else
                {
                    result = ChangePasswordResult.UNKNOWN_FAILURE;
                    tse.logException(transaction, null);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the applications whose sessions can be reconnected, with a status. Several cases
        /// return an empty NORMAL set without sending a request: an AppController farm, a
        /// GuestToken, no ICA_30 client type and, once a service is chosen, aggregation suppression
        /// or the two non-extended service cases below. The AppController check runs before the
        /// null-token check.
        /// </summary>
        public AppSet GetReconnectApps(Context ctxt, AccessToken accessToken, QueryInspectionInfo queryInfo)
        {
            if (farmConfig.FarmType == FarmType.AppController)
            {
                WingTraceHelper.LaunchTracer.WriteInformation("getReconnectApps: returning empty list for AppController");
                return new AppSet(new List<App>(), QueryStatus.NORMAL);
            }

            var isQuerySuccessful = false;
            var queryEnded = false;
            Exception lastException = null;
            ReconnectTransaction rt = null;
            var selector = GetServiceSelector();
            // Stays NORMAL on success, becomes UNAVAILABLE when the query is abandoned, and
            // becomes PARTIAL after a success that the transaction flags as a partial
            // workspace-control failure.
            QueryStatus queryStatus = QueryStatus.NORMAL;

            if (accessToken == null)
            {
                throw new System.ArgumentException("AccessToken must be non-null to reconnect apps");
            }

            if (accessToken is GuestToken)
            {
                return new AppSet(new List<App>(), QueryStatus.NORMAL);
            }

            if (!allowSessionTransactions)
            {
                return new AppSet(new List<App>(), QueryStatus.NORMAL);
            }

            // The loop repeats only after a service was marked failed or tried; every other
            // outcome sets queryEnded or leaves the method by return or throw.
            do
            {
                MPSService mpsService = null;

                try
                {
                    mpsService = selector.getService();
                    if (mpsService != null)
                    {
                        // Checked only after a service was obtained, so when no service is
                        // available this path throws SourceUnavailableException instead of
                        // returning an empty set.
                        if (SuppressAggregationQuery(queryInfo))
                        {
                            WingTraceHelper.LaunchTracer.WriteInformation("getReconnectApps: returning empty list for a farm that is not a member of the specified aggreation group or is a backup farm: {0}", queryInfo.AggregationGroup);
                            return new AppSet(new List<App>(), QueryStatus.NORMAL);
                        }

                        // This discovery call also passes the access token, unlike the discovery
                        // calls in the token checkers.
                        var capabilities = CapabilitiesDiscoverer.discoverCapabilities(mpsService, this.IOConfig, accessToken);
                        var isExtendedFarm = capabilities.Contains(MPSServiceCapabilityType.EXTENDED_WORKSPACE_CONTROL);

                        // A query that requires active sessions to be preserved needs
                        // EXTENDED_WORKSPACE_CONTROL, so a service without it yields an empty set.
                        if (!isExtendedFarm && queryInfo.PreserveActiveSessionBehavior == QueryInspectionInfo.PreserveActiveSessions.Required)
                        {
                            WingTraceHelper.LaunchTracer.WriteInformation("getReconnectApps: returning empty list for a non-extended workspace control service required to preserve active sessions");
                            return new AppSet(new List<App>(), QueryStatus.NORMAL);
                        }

                        // Example: an app-session query against a non-extended service returns
                        // empty unless the farm has LegacyWorkspaceControl set or its FarmType is
                        // FarmType.XenApp.
                        if (!isExtendedFarm && queryInfo.IsAppSessionQuery && !farmConfig.LegacyWorkspaceControl && farmConfig.FarmType != FarmType.XenApp)
                        {
                            WingTraceHelper.LaunchTracer.WriteInformation("getReconnectApps: returning empty list for a non-extended workspace control service required to query only apps");
                            return new AppSet(new List<App>(), QueryStatus.NORMAL);
                        }

                        var deviceId = ctxt.ClientDeviceInfo.DeviceId;
                        var clientName = ctxt.ClientDeviceInfo.ClientName;
                        // Reconnect always asks for the ica30 client type and all server types,
                        // independent of clientTypeStrings; the access conditions come from the
                        // context.
                        rt = new ReconnectTransaction(this.IOConfig, mpsService, accessToken, deviceId, clientName, "ica30", "all", queryInfo.ShouldRequestAllSessions) { AccessConditions = ctxt.AccessConditions };
                        rt.Transact();
                        isQuerySuccessful = true;
                        queryEnded = true;
                    }
                    else
                    {
                        WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                        throw new SourceUnavailableException("No XML services available", lastException);
                    }
                }
                catch (WireException we)
                {
                    WingTraceHelper.LaunchTracer.WriteError("getReconnectApps - WireException: {0}", we.Message);
                    // These two wire errors end the whole query as UNAVAILABLE with an empty list
                    // instead of marking this service and trying another.
                    if (we.isEqual(WireException.ErrorId_HttpErrorPacket405) || we.isEqual(WireException.ErrorId_CharlotteErrorBadRequest))
                    {
                        // This service does not understand some part of the request; stop trying -
                        //  others will fail as well
                        queryEnded = true;
                        queryStatus = QueryStatus.UNAVAILABLE;
                        we.logException(rt);
                    }
                    else
                    {
                        lastException = we;
                        selector.markFailed(mpsService);
                        LogException(rt, we, MPSSourceLocaliser.GetXmlServiceFailed());
                    }
                }
                catch (TransactionStatusException tse)
                {
                    WingTraceHelper.LaunchTracer.WriteError("getReconnectApps - TransactionStatusException: {0}", tse.Message);
                    // WorkspaceControlNotTrusted and NotLicensed both end the query as UNAVAILABLE
                    // without throwing, so the caller receives an empty app list.
                    if (tse.isEqual("WorkspaceControlNotTrusted"))
                    {
                        // XenApp 5.0 farms throw this unless the client is trusted
                        queryEnded = true;
                        queryStatus = QueryStatus.UNAVAILABLE;
                        tse.logException(rt, null);
                    }
                    else if (tse.isEqual("NotLicensed"))
                    {
                        queryEnded = true;
                        queryStatus = QueryStatus.UNAVAILABLE;
                        if (rt != null)
                        {
                            WingPrivateLogger.LogWorkspaceControlNotLicensed(tse.RequestClass, rt.RequestUrl);
                        }
                    }
                    else if (tse.isEqual("CharlotteErrorUnspecified"))
                    {
                        lastException = tse;
                        selector.markTried(mpsService);
                        LogException(rt, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    }
                    else if (tse.isEqual("CharlotteErrorCredentialsMustChange"))
                    {
                        // The password token is marked expired and the original exception then
                        // propagates; no other service is tried.
                        SetPasswordExpired(accessToken);
                        throw;
                    }
                    else
                    {
                        tse.logException(rt, null);
                        throw;
                    }
                }
            }
            while (!queryEnded);

            selector.clearTriedServices();

            // rt is set whenever isQuerySuccessful is true, because the flag is only set right
            // after rt's Transact returns.
            if (isQuerySuccessful && rt.WorkspaceControlPartialFailure)
            {
                queryStatus = QueryStatus.PARTIAL;
            }

            var apps = isQuerySuccessful ? rt.ReconnectAppData : new List<App>();
            return new AppSet(apps, queryStatus);
        }

        /// <summary>
        /// True only when both the query and the farm name an aggregation group and the farm is
        /// outside the query's group or is a backup. Example: query group "A" with farm group "a"
        /// is a member, so it is suppressed only if IsBackup; farm group "B" is always suppressed;
        /// an empty group on either side never suppresses.
        /// </summary>
        private bool SuppressAggregationQuery(QueryInspectionInfo queryInfo)
        {
            return !String.IsNullOrEmpty(queryInfo.AggregationGroup) &&
                !String.IsNullOrEmpty(farmConfig.AggregationGroup) &&
                (!IsMemberOfAggregation(queryInfo) || farmConfig.IsBackup);
        }

        /// <summary>
        /// Ordinal case-insensitive comparison; a null or empty query group is never a member.
        /// </summary>
        private bool IsMemberOfAggregation(QueryInspectionInfo queryInfo)
        {
            return !String.IsNullOrEmpty(queryInfo.AggregationGroup) &&
                queryInfo.AggregationGroup.Equals(farmConfig.AggregationGroup, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Resolves the server address for launching appName, retrying across services. On success
        /// it copies the server, SSL relay, CGP, ticket tag, session-sharing key and web socket
        /// port values from the transaction, clears tried marks and returns them with the service
        /// that answered. Most statuses other than CharlotteErrorUnspecified end the call with an
        /// exception.
        /// </summary>
        public AddressInfoSSKAndMPSService GetAddress(Context ctxt, string appName, string deviceId, string clientName, bool alternate, MPSAddressingType requestedAddressType, string friendlyName, string hostId, string hostIdType, string sessionId, NameValuePair[] cookies, ClientType clientType, string retryKey, LaunchOverride launchOverride)
        {
            string nfuseTicketTag = null;
            string cgpAddress = null;
            XMLAddressType cgpAddressType = null;
            string sslRelayAddress = null;
            XMLAddressType sslRelayType = null;
            string serverAddress = null;
            XMLAddressType serverAddressType = null;
            string webSocketPort = null;
            string sessionSharingKey = null;

            var selector = GetServiceSelector();

            var done = false;
            Exception lastException = null;

            MPSService mpsService = null;
            AddressTransaction ait = null;
            
            while (!done)
            {
                try
                {
                    mpsService = selector.getService();
                    if (mpsService != null)
                    {
                        // The requested address type is sent as its ToString() text, and
                        // IsNoLoadBias comes from the global configuration rather than from a
                        // parameter.
                        ait = new AddressTransaction(this.IOConfig, mpsService, requestedAddressType.ToString())
                        {
                            UseAlternateAddress = alternate,
                            DeviceId = deviceId,
                            ClientName = clientName,
                            NameToResolve = appName,
                            IsNoLoadBias = globalConfig.IsNoLoadBias,
                            ResourceFriendlyName = friendlyName,
                            HostId = hostId,
                            HostIdType = hostIdType,
                            SessionId = sessionId,
                            ClientCookies = cookies,
                            ClientType = clientType,
                            RetryKey = retryKey,
                            LaunchOverride = launchOverride,
                            AccessConditions = ctxt.AccessConditions
                        };

                        string clientAddressString, clientAddressTypeString;
                        // Client address fields are only set when the device reports an address
                        // whose type converts to an XMLAddressType.
                        if (this.TryGetClientAddressData(ctxt.ClientDeviceInfo, out clientAddressString, out clientAddressTypeString))
                        {
                            ait.ClientAddress = clientAddressString;
                            ait.ClientAddressType = clientAddressTypeString;
                        }

                        // All outputs are copied only after Transact returns, so a failed attempt
                        // leaves them at null for the next service.
                        ait.Transact();
                        nfuseTicketTag = ait.TicketTag;
                        sslRelayAddress = ait.SslRelayAddress;
                        sslRelayType = ait.SslRelayAddressType;
                        serverAddress = ait.ServerAddress;
                        serverAddressType = ait.ServerAddressType;
                        cgpAddress = ait.CgpAddress;
                        cgpAddressType = ait.CgpAddressType;
                        sessionSharingKey = ait.SessionSharingKey;
                        webSocketPort = ait.WebSocketPort;
                        done = true;
                    }
                    else
                    {
                        WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                        throw new SourceUnavailableException("No XML services available", lastException);
                    }
                }
                catch (WireException we)
                {
                    WingTraceHelper.LaunchTracer.WriteError("getAddress - WireException: {0}", we.Message);
                    lastException = we;
                    selector.markFailed(mpsService);
                    LogException(ait, we, MPSSourceLocaliser.GetXmlServiceFailed());
                }
                catch (TransactionStatusException tse)
                {
                    WingTraceHelper.LaunchTracer.WriteError("getAddress - TransactionStatusException: " + tse.Message, tse);
                    if (tse.isEqual("CharlotteErrorUnspecified"))
                    {
                        lastException = tse;
                        selector.markTried(mpsService);
                        LogException(ait, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    }
                    else if (tse.isEqual("CharlotteErrorCredentialsMustChange"))
                    {
                        // The token to expire is taken from launchOverride, since this method has
                        // no access token parameter of its own.
                        SetPasswordExpired(launchOverride.AccessToken);
                        throw;
                    }
                    else if (tse.isEqual("Disallowed"))
                    {
                        // Disallowed propagates unchanged and without logging the transaction.
                        throw;
                    }
                    else if (tse.isEqual("RetryRequired"))
                    {
                        // RetryRequired becomes a RetryRequiredException carrying the service's
                        // reason, retry key and optional delay hint; when the RetryDelayHint
                        // property is absent the exception keeps its default delay.
                        var e = new RetryRequiredException(tse);
                        var hint = (int?)tse.getProperty("RetryDelayHint");
                        if (hint.HasValue)
                        {
                            e.RetryDelayHint = hint.Value;
                        }

                        e.RetryReason = (string)tse.getProperty("RetryReason");
                        e.RetryKey = (string)tse.getProperty("RetryKey");
                        throw e;
                    }
                    else if (tse.isEqual("NotLicensed"))
                    {
                        // Guarded so the log falls back to an empty URL if ait is null.
                        var requestUrl = ait != null ? ait.RequestUrl : "";
                        WingPrivateLogger.LogLaunchingNotLicensed(friendlyName, requestUrl, tse.RequestClass);
                        throw;
                    }
                    else
                    {
                        tse.logException(ait);
                        throw;
                    }
                }
            }

            selector.clearTriedServices();

            // mpsService here is the service whose transaction succeeded, since done is only set
            // after its Transact; its ConnectionConfig goes into the AddressInfo.
            var readdr = new AddressInfo(serverAddress, serverAddressType, sslRelayAddress, sslRelayType, nfuseTicketTag, cgpAddress, cgpAddressType, mpsService.ConnectionConfig, webSocketPort);
            // The service is returned as well, so later calls that take an MPSService, such as
            // GetLaunchRef and GetTicket, can be sent to the same service.
            return new AddressInfoSSKAndMPSService(readdr, mpsService, sessionSharingKey);
        }

        /// <summary>
        /// Requests a launch reference from the given service only, with no retry. Returns null
        /// when the service lacks LAUNCH_REFERENCE. A wire error marks the service failed and is
        /// rethrown as SourceIOException; a status exception is rethrown after expiring the
        /// password or logging.
        /// </summary>
        public string GetLaunchRef(Context ctxt, string launchType, string ticketTag, TimeSpan timeToLive, 
            string deviceId, AccessToken accessToken, MPSService mpsService, string sessionSharingKey)
        {
            string result = null;
            LaunchReferenceTransaction lrt = null;
            
            try
            {
                if (mpsService != null)
                {
                    // The return value is not used; the condition below reads
                    // mpsService.Capabilities after this discovery call.
                    CapabilitiesDiscoverer.discoverCapabilities(mpsService, this.IOConfig);
                    // Old style XenApps that do not have LAUNCH_REFERENCE must not raise an exception
                    if (mpsService.Capabilities.Contains(MPSServiceCapabilityType.LAUNCH_REFERENCE))
                    {
                        // TimeToLive is sent in whole seconds and the cast truncates, so a span of
                        // 90.7 seconds is sent as 90.
                        lrt = new LaunchReferenceTransaction(this.IOConfig, mpsService)
                            {
                                AccessConditions = ctxt.AccessConditions,
                                LaunchType = launchType,
                                TicketTag = ticketTag,
                                TimeToLive = (int)timeToLive.TotalSeconds,
                                DeviceIdentifier = deviceId,
                                AccessToken = accessToken,
                                SessionSharingKey = sessionSharingKey
                            };
                        lrt.Transact();
                        result = lrt.LaunchReference;
                    }
                }
                else
                {
                    throw new SourceUnavailableException("No XML services available.");
                }
            }
            catch (WireException we)
            {
                WingTraceHelper.LaunchTracer.WriteError("getLaunchRef - WireException: {0}", we.Message);
                // This method has no selector of its own, so one is taken from the pool just to
                // record the failure.
                this.GetServiceSelector().markFailed(mpsService);
                LogException(lrt, we, MPSSourceLocaliser.GetXmlServiceFailed());
                throw new SourceIOException(we);
            }
            catch (TransactionStatusException tse)
            {
                WingTraceHelper.LaunchTracer.WriteError("getLaunchRef - TransactionStatusException: {0}", tse.Message);
                if (tse.isEqual("CharlotteErrorCredentialsMustChange"))
                {
                    SetPasswordExpired(accessToken);
                }
                else
                {
                    tse.logException(lrt);
                }

                throw;
            }

            return result;
        }

        /// <summary>
        /// Gets a ticket from the supplied service in a single attempt, like GetLaunchRef. A null
        /// token is rejected before any request and a null service raises
        /// SourceUnavailableException. CharlotteErrorUnspecified is logged as a tried service but
        /// still rethrown, so no other service is attempted here.
        /// </summary>
        public MPSAuthTicket GetTicket(Context ctxt, AccessToken accessToken, string ticketType, string ticketTag, TimeSpan timeToLive, string launchReference, MPSService mpsService)
        {
            if (accessToken == null)
            {
                throw new System.ArgumentException("Access token required to get a ticket");
            }

            MPSAuthTicket ticket;
            TicketTransaction tt = null;

            try
            {
                if (mpsService != null)
                {
                    tt = new TicketTransaction(this.IOConfig, mpsService)
                    {
                        AccessConditions = ctxt.AccessConditions,
                        AccessToken = accessToken,
                        TicketTag = ticketTag,
                        TicketType = ticketType,
                        TimeToLive = (int)timeToLive.TotalSeconds,
                        LaunchReference = launchReference
                    };
                    tt.Transact();
                    ticket = tt.Ticket;
                }
                else
                {
                    WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                    throw new SourceUnavailableException("No XML services available");
                }
            }
            catch (WireException we)
            {
                WingTraceHelper.LaunchTracer.WriteError("getTicket - WireException: {0}", we.Message);
                this.GetServiceSelector().markFailed(mpsService);
                LogException(tt, we, MPSSourceLocaliser.GetXmlServiceFailed());
                throw new SourceIOException(we);
            }
            catch (TransactionStatusException tse)
            {
                WingTraceHelper.LaunchTracer.WriteError("getTicket - TransactionStatusException: {0}", tse.Message);
                if (tse.isEqual("CharlotteErrorCredentialsMustChange"))
                {
                    SetPasswordExpired(accessToken);
                }
                else if (tse.isEqual("CharlotteErrorUnspecified"))
                {
                    LogException(tt, tse, MPSSourceLocaliser.GetXmlServiceTried());
                }
                else
                {
                    tse.logException(tt);
                }

                throw;
            }

            return ticket;
        }

        /// <summary>
        /// Disconnects the user's sessions and invalidates tickets, retrying across services.
        /// Returns true without a request for an AppController farm and false when ICA_30 is not
        /// configured. It also returns false without throwing when the service does not understand
        /// the request, workspace control is not trusted or licensed, or credentials must change.
        /// </summary>
        public bool DisconnectSessions(Context ctxt, AccessToken accessToken, IList<Ticket> tickets)
        {
            if (farmConfig.FarmType == FarmType.AppController)
            {
                WingTraceHelper.LaunchTracer.WriteInformation("disconnectSessions: ignoring for AppController");
                return true;
            }

            var isSessionsDisconnected = false;
            var disconnectEnded = false;
            Exception lastException = null;
            var selector = GetServiceSelector();
            MPSService mpsService = null;

            // Checked after the AppController early return, so an AppController farm accepts a
            // null token.
            if (accessToken == null)
            {
                throw new System.ArgumentException("Access token required to disconnect sessions");
            }

            // Without ICA_30 configured the method returns false before any request.
            if (!allowSessionTransactions)
            {
                return false;
            }

            DisconnectTransaction dt = null;
            do
            {
                try
                {
                    mpsService = selector.getService();
                    if (mpsService != null)
                    {
                        // NB the name of the ICA client is supposed to travel here not the name of WI.
                        var deviceId = ctxt.ClientDeviceInfo.DeviceId;
                        var clientName = ctxt.ClientDeviceInfo.ClientName;
                        dt = new DisconnectTransaction(IOConfig, mpsService, accessToken, deviceId, clientName,
                                                           "ica30", "all")
                                 {
                                     AccessConditions = ctxt.AccessConditions
                                 };

                        // Get the ticketsList
                        var ticketsData = GetTicketsList(ctxt, accessToken, tickets);
                        // The ticket list is rebuilt on every attempt from the session's cached
                        // tickets plus those passed in.
                        dt.TicketsAndTagsToInvalidate = ticketsData;

                        dt.Transact();
                        isSessionsDisconnected = true;
                        disconnectEnded = true;
                    }
                    else
                    {
                        WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                        throw new SourceUnavailableException("No XML services available", lastException);
                    }
                }
                catch (WireException we)
                {
                    WingTraceHelper.LaunchTracer.WriteError("disconnectSessions - WireException: {0}", we.Message);
                    // These two wire errors end the loop with isSessionsDisconnected still false,
                    // so the method returns false.
                    if (we.isEqual(WireException.ErrorId_HttpErrorPacket405) || we.isEqual(WireException.ErrorId_CharlotteErrorBadRequest))
                    {
                        // This service does not understand some part of the message. It may continue
                        // be good for others... just stop trying
                        disconnectEnded = true;
                        we.logException(dt);
                    }
                    else
                    {
                        lastException = we;
                        selector.markFailed(mpsService);
                        LogException(dt, we, MPSSourceLocaliser.GetXmlServiceFailed());
                    }
                }
                catch (TransactionStatusException tse)
                {
                    WingTraceHelper.LaunchTracer.WriteError("disconnectSessions - TransactionStatusException: {0}", tse.Message);
                    // WorkspaceControlNotTrusted and NotLicensed end the loop quietly with a false
                    // result; only CharlotteErrorUnspecified and ordinary wire errors move on to
                    // another service.
                    if (tse.isEqual("WorkspaceControlNotTrusted"))
                    {
                        // XenApp 5.0 farms throw this unless the client is trusted. That's OK.
                        disconnectEnded = true;
                        tse.logException(dt, null);
                    }
                    else if (tse.isEqual("NotLicensed"))
                    {
                        disconnectEnded = true;
                        if (dt != null)
                        {
                            WingPrivateLogger.LogWorkspaceControlNotLicensed(tse.RequestClass, dt.RequestUrl);
                        }
                    }
                    else if (tse.isEqual("CharlotteErrorUnspecified"))
                    {
                        lastException = tse;
                        selector.markTried(mpsService);
                        LogException(dt, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    }
                    else if (tse.isEqual("CharlotteErrorCredentialsMustChange"))
                    {
                        // Unlike GetReconnectApps, this marks the password expired and ends the
                        // loop with false instead of rethrowing.
                        SetPasswordExpired(accessToken);
                        disconnectEnded = true;
                    }
                    else
                    {
                        tse.logException(dt, null);
                        throw;
                    }
                }
            }
            while (!disconnectEnded);

            selector.clearTriedServices();

            return isSessionsDisconnected;
        }

        /// <summary>
        /// Logs off the user's sessions through PerformActionOnFirstAvailableService, which moves
        /// to the next service only when TryLogOffSessions returns an exception result. An
        /// AppController farm returns true without any request.
        /// </summary>
        public bool LogoffSessions(Context ctxt, AccessToken accessToken, IList<Ticket> tickets)
        {
            if (farmConfig.FarmType == FarmType.AppController)
            {
                WingTraceHelper.LaunchTracer.WriteInformation("logoffApplications: ignoring for AppController");
                return true;
            }

            if (accessToken == null)
                throw new System.ArgumentException("Access token required to logoff sessions");

            var deviceid = ctxt.ClientDeviceInfo.DeviceId;
            var clientName = ctxt.ClientDeviceInfo.ClientName;

            WingTraceHelper.LaunchTracer.WriteInformation("logoffApplications: deviceId={0}, clientName={1}", deviceid, clientName);
            // Device id and client name are read once here and reused for each service attempt.
            return this.PerformActionOnFirstAvailableService<bool>((mpsService) =>
              {
                  return this.TryLogOffSessions(mpsService, ctxt, accessToken, tickets, deviceid, clientName);
              });
        }

        /// <summary>
        /// One logoff attempt on one service. A ServiceActionResult holding false counts as
        /// success, so a misunderstood request, untrusted or unlicensed workspace control, or
        /// credentials that must change end the whole operation with false. Ordinary wire errors
        /// and CharlotteErrorUnspecified return exception results so the next service is tried;
        /// other statuses are rethrown.
        /// </summary>
        private ServiceActionResult<bool> TryLogOffSessions(
            MPSService mpsService,
            Context ctxt,
            AccessToken accessToken,
            IEnumerable<Ticket> tickets,
            string deviceid,
            string clientName)
        {
            LogoffTransaction logoffTransaction = null;
            try
            {
                WingTraceHelper.LaunchTracer.WriteInformation("logoffApplications: server={0}", mpsService);
                logoffTransaction = new LogoffTransaction(IOConfig, mpsService, accessToken, deviceid, clientName,
                                                          "ica30", "all");
                logoffTransaction.AccessConditions = ctxt.AccessConditions;

                var ticketsAndTags = GetTicketsList(ctxt, accessToken, tickets);
                logoffTransaction.TicketsAndTagsToInvalidate = ticketsAndTags;

                logoffTransaction.Transact();

                return new ServiceActionResult<bool>(true);
            }
            catch (WireException we)
            {
                WingTraceHelper.LaunchTracer.WriteError("logoffSessions - WireException: {0}", we.Message);
                if (we.isEqual(WireException.ErrorId_HttpErrorPacket405) || we.isEqual(WireException.ErrorId_CharlotteErrorBadRequest))
                {
                    // This service does not understand some part of the message. It may continue
                    // be good for others... just stop trying
                    we.logException(logoffTransaction);
                    return new ServiceActionResult<bool>(false);
                }
                else
                {
                    LogException(logoffTransaction, we, MPSSourceLocaliser.GetXmlServiceFailed());
                    return new ServiceActionResult<bool>(we);
                }
            }
            catch (TransactionStatusException tse)
            {
                WingTraceHelper.LaunchTracer.WriteError("logoffSessions - TransactionStatusException: {0}", tse.Message);
                if (tse.isEqual("WorkspaceControlNotTrusted"))
                {
                    // XenApp 5.0 farms throw this unless the client is trusted. That's OK.
                    tse.logException(logoffTransaction, null);
                    return new ServiceActionResult<bool>(false);
                }
                else if (tse.isEqual("NotLicensed"))
                {
                    if (logoffTransaction != null)
                    {
                        WingPrivateLogger.LogWorkspaceControlNotLicensed(tse.RequestClass, logoffTransaction.RequestUrl);
                    }
                    return new ServiceActionResult<bool>(false);
                }
                else if (tse.isEqual("CharlotteErrorUnspecified"))
                {
                    // Through PerformActionOnFirstAvailableService this exception result makes the
                    // service be marked failed, where the retry loops elsewhere mark it tried for
                    // the same status.
                    LogException(logoffTransaction, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    return new ServiceActionResult<bool>(tse);
                }
                else if (tse.isEqual("CharlotteErrorCredentialsMustChange"))
                {
                    SetPasswordExpired(accessToken);
                    return new ServiceActionResult<bool>(false);
                }
                else
                {
                    tse.logException(logoffTransaction, null);
                    throw;
                }
            }
        }

        /// <summary>
        /// Collects tickets to invalidate: first any in the session's ticket cache for this farm
        /// and token, then the caller's tickets converted to TicketData. Either source may be
        /// absent and duplicates between them are kept. Example: two cached tickets and one passed
        /// ticket give a list of three in that order.
        /// </summary>
        private List<TicketData> GetTicketsList(Context ctxt, AccessToken accessToken, IEnumerable<Ticket> tickets)
        {
            List<TicketData> ticketsAndTags = new List<TicketData>();
            var ticketCache = TicketCacheUtilities.GetTicketCacheForSession(ctxt.UserEnvironment, farmConfig.Name, accessToken);
            if (ticketCache != null)
            {
                ticketsAndTags.AddRange(ticketCache.getTickets());
            }

            if (tickets != null)
            {
                ticketsAndTags.AddRange(tickets.Select(ConvertToTicketData));
            }

            return ticketsAndTags;
        }

        /// <summary>
        /// Copies only the ticket's Value and Tag.
        /// </summary>
        private static TicketData ConvertToTicketData(Ticket ticket)
        {
            return new TicketData
            {
                Ticket = ticket.Value,
                Tag = ticket.Tag
            };
        }

        /// <summary>
        /// Powers off a desktop machine on the first service that handles it; the boolean from the
        /// shared helper is discarded, so success shows only as the absence of an exception.
        /// </summary>
        public void PowerOffDesktop(Context ctxt, AccessToken accessToken, String internalName, String displayName)
        {
            if (accessToken == null)
            {
                throw new System.ArgumentException("AccessToken is required to power off desktop");
            }
            this.PerformActionOnFirstAvailableService<bool>((mpsService) =>
            {
                return this.TryPowerOffDesktop(mpsService, ctxt, accessToken, internalName, displayName);
            });
        }

        /// <summary>
        /// One power-off attempt. Every wire error, including 405 and bad request, returns an
        /// exception result so the next service is tried, as does CharlotteErrorUnspecified; other
        /// statuses are logged and rethrown.
        /// </summary>
        private ServiceActionResult<bool> TryPowerOffDesktop(
            MPSService mpsService,
            Context ctxt,
            AccessToken accessToken,
            String internalName,
            String displayName)
        {
            MachinePowerOffTransaction machinePowerOffTransaction = null;
            try
            {
                machinePowerOffTransaction = new MachinePowerOffTransaction(IOConfig, accessToken, mpsService)
                {
                    AccessConditions = ctxt.AccessConditions,
                    MachineName = internalName,
                    DesktopDisplayName = displayName
                };

                // Client name and address are only sent to services reporting
                // ACCEPTS_CLIENT_IDENTITY_FOR_POWER_OFF, which adds a capability discovery to each
                // attempt.
                var serviceSupportsClientAddressData = this.ServiceSupportsCapability(mpsService, MPSServiceCapabilityType.ACCEPTS_CLIENT_IDENTITY_FOR_POWER_OFF);
                if (serviceSupportsClientAddressData)
                {
                    machinePowerOffTransaction.ClientName = ctxt.ClientDeviceInfo.ClientName;
                    string clientAddressString, clientAddressTypeString;
                    if (this.TryGetClientAddressData(ctxt.ClientDeviceInfo, out clientAddressString, out clientAddressTypeString))
                    {
                        machinePowerOffTransaction.ClientAddress = clientAddressString;
                        machinePowerOffTransaction.ClientAddressType = clientAddressTypeString;
                    }
                }

                machinePowerOffTransaction.Transact();

                return new ServiceActionResult<bool>(true);
            }
            catch (WireException we)
            {
                WingTraceHelper.LaunchTracer.WriteError("powerOffDesktop - WireException: {0}", we.Message);
                LogException(machinePowerOffTransaction, we, MPSSourceLocaliser.GetXmlServiceFailed());
                return new ServiceActionResult<bool>(we);
            }
            catch (TransactionStatusException tse)
            {
                WingTraceHelper.LaunchTracer.WriteError("powerOffDesktop - TransactionStatusException: {0}", tse.Message);
                if (tse.isEqual("CharlotteErrorUnspecified"))
                {
                    LogException(machinePowerOffTransaction, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    return new ServiceActionResult<bool>(tse);
                }
                else
                {
                    tse.logException(machinePowerOffTransaction, null);
                    throw;
                }
            }
        }

        /// <summary>
        /// Discovers the capabilities of one service with the facade's IOConfig and tests for the
        /// single capability asked for.
        /// </summary>
        private bool ServiceSupportsCapability(MPSService mpsService, MPSServiceCapabilityType desiredCapability)
        {
            var capabilities = CapabilitiesDiscoverer.discoverCapabilities(mpsService, this.IOConfig);
            return capabilities.Contains(desiredCapability);
        }

        /// <summary>
        /// Retry helper for actions returning ServiceActionResult. A success result, whatever its
        /// value, clears tried marks and returns at once; an exception result marks the service
        /// failed and the lazy GetServices sequence then asks the selector for another. When the
        /// selector returns null, the last exception becomes the inner exception of
        /// SourceUnavailableException. Exceptions thrown by the action itself propagate.
        /// </summary>
        private TResult PerformActionOnFirstAvailableService<TResult>(Func<MPSService, ServiceActionResult<TResult>> action)
        {
            Exception lastException = null;
            var serviceSelector = this.GetServiceSelector();
            foreach (var service in this.GetServices(serviceSelector))
            {
                var result = action(service);
                if (result.Success)
                {
                    serviceSelector.clearTriedServices();
                    return result.Result;
                }
                else
                {
                    // Keeps the earlier exception if a failed result ever carries none.
                    lastException = result.Exception ?? lastException;
                    serviceSelector.markFailed(service);
                }
            }

            WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
            throw new SourceUnavailableException("No XML services available", lastException);
        }

        /// <summary>
        /// Lazy sequence over the selector: getService runs only when the consumer asks for the
        /// next element, so a markFailed made in the loop body takes effect before the following
        /// getService. The sequence ends at the first null service.
        /// </summary>
        private IEnumerable<MPSService> GetServices(ServiceSelector<MPSService> serviceSelector)
        {
            // A null selector is replaced by a new one from the pool;
            // PerformActionOnFirstAvailableService passes its own, so marks and clears reach the
            // selector that yields the services.
            if (serviceSelector == null)
            {
                serviceSelector = this.GetServiceSelector();
            }

            var service = serviceSelector.getService();
            while (service != null)
            {
                yield return service;
                service = serviceSelector.getService();
            }
        }

        /// <summary>
        /// Assigns a desktop and returns the assigned host name, retrying across services until a
        /// non-null DesktopHostName arrives. Client name is always sent and the client address only
        /// when known.
        /// </summary>
        public String AssignDesktop(Context ctxt, AccessToken accessToken, String internalName, String displayName)
        {
            Exception lastException = null;
            ServiceSelector<MPSService> selector = this.GetServiceSelector();
            MPSService mpsService = null;
            String assignedDesktop = null;
            DesktopAssignmentTransaction assignment = null;

            while (assignedDesktop == null)
            {
                try
                {
                    mpsService = selector.getService();
                    if (mpsService != null)
                    {
                        var clientName = ctxt.ClientDeviceInfo.ClientName;
                        assignment = new DesktopAssignmentTransaction(this.IOConfig, mpsService)
                        {
                            AccessConditions = ctxt.AccessConditions,
                            AccessToken = accessToken,
                            ClientName = clientName,
                            NameToAssign = internalName,
                            DesktopDisplayName = displayName
                        };

                        string clientAddressString, clientAddressTypeString;
                        if (this.TryGetClientAddressData(ctxt.ClientDeviceInfo, out clientAddressString, out clientAddressTypeString))
                        {
                            assignment.ClientAddress = clientAddressString;
                            assignment.ClientAddressType = clientAddressTypeString;
                        }
                        assignment.Transact();
                        assignedDesktop = assignment.DesktopHostName;
                    }
                    else
                    {
                        WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                        throw new SourceUnavailableException("No XML services available.", lastException);
                    }
                }
                catch (WireException we)
                {
                    WingTraceHelper.LaunchTracer.WriteError("assignDesktop - WireException: {0}", we.Message);
                    lastException = we;
                    // A 405 or bad-request error marks the service tried rather than failed and is
                    // not logged with the transaction; other wire errors mark it failed and are
                    // logged.
                    if (we.isEqual(WireException.ErrorId_HttpErrorPacket405) || we.isEqual(WireException.ErrorId_CharlotteErrorBadRequest))
                    {
                        // This service does not understand some part of the request. Try the next one in the list to see if it understands.
                        selector.markTried(mpsService);
                    }
                    else
                    {
                        selector.markFailed(mpsService);
                        LogException(assignment, we, MPSSourceLocaliser.GetXmlServiceFailed());
                    }
                }
                catch (TransactionStatusException tse)
                {
                    WingTraceHelper.LaunchTracer.WriteError("assignDesktop - TransactionStatusException: {0}", tse.Message);
                    // CharlotteErrorUnspecified moves on to the next service; any other status is
                    // logged and rethrown.
                    if (tse.isEqual("CharlotteErrorUnspecified"))
                    {
                        lastException = tse;
                        selector.markTried(mpsService);
                        LogException(assignment, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    }
                    else
                    {
                        tse.logException(assignment);
                        throw;
                    }
                }
            }

            selector.clearTriedServices();
            return assignedDesktop;
        }

        /// <summary>
        /// Enumerates the published items available to the token without icons or details, retrying
        /// across services, then removes duplicate names and logs partial enumeration. Returns null
        /// when the transaction produced no AppData.
        /// </summary>
        public List<App> FindPublishedItemsNoDetails(DeviceInfo devInfo, AccessToken accessToken, AccessConditions accessConditions, string scope)
        {
            ApplistTransaction transaction = null;
            var requestDone = false;
            Exception lastException = null;
            var selector = GetServiceSelector();

            // A null token throws ArgumentException before any request is sent.
            if (accessToken == null)
            {
                throw new System.ArgumentException("Access token required to find published resources");
            }

            MPSService mpsService = null;
            while (!requestDone)
            {
                try
                {
                    mpsService = selector.getService();
                    if (mpsService != null)
                    {
                        var capabilities = CapabilitiesDiscoverer.discoverCapabilities(mpsService, this.IOConfig, accessToken);

                        // The wildcard client type is added on top of the configured ones only for
                        // services reporting WILDCARD_CLIENT_TYPES; discovery here also passes the
                        // access token.
                        var useWildCard = capabilities.Contains(MPSServiceCapabilityType.WILDCARD_CLIENT_TYPES);
                        transaction = new ApplistTransaction(IOConfig, accessToken, mpsService)
                        {
                            Scope = scope,
                            ServerType = "all",
                            AccessConditions = accessConditions
                        };
                        transaction.RequestedClientTypes.AddRange(clientTypeStrings);

                        if (useWildCard)
                        {
                            transaction.RequestedClientTypes.Add(AllApplicationsClientTypePattern);
                        }

                        if (streaming)
                        {
                            // Only requested when RADE is configured.
                            transaction.DesiredAttributes.Add("rade-offline-mode");
                        }

                        // Always request permission details
                        transaction.DesiredAttributes.Add("permissions");

                        transaction.ClientName = devInfo.ClientName;
                        string clientAddressString, clientAddressTypeString;
                        if (this.TryGetClientAddressData(devInfo, out clientAddressString, out clientAddressTypeString))
                        {
                            transaction.ClientAddress = clientAddressString;
                            transaction.ClientAddressType = clientAddressTypeString;
                        }

                        transaction.Transact();
                        requestDone = true;
                    }
                    else
                    {
                        WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                        throw new SourceUnavailableException("No XML services available", lastException);
                    }
                }
                catch (WireException we)
                {
                    WingTraceHelper.LaunchTracer.WriteError("findPublishedItemsNoDetails - WireException: {0}", we.Message);
                    lastException = we;
                    selector.markFailed(mpsService);
                    LogException(transaction, we, MPSSourceLocaliser.GetXmlServiceFailed());
                }
                catch (TransactionStatusException tse)
                {
                    WingTraceHelper.LaunchTracer.WriteError("findPublishedItemsNoDetails - TransactionStatusException: {0}", tse.Message);
                    if (tse.isEqual("CharlotteErrorUnspecified"))
                    {
                        lastException = tse;
                        selector.markTried(mpsService);
                        LogException(transaction, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    }
                    else if (tse.isEqual("CharlotteErrorCredentialsMustChange"))
                    {
                        SetPasswordExpired(accessToken);
                        throw;
                    }
                    else
                    {
                        tse.logException(transaction);
                        throw;
                    }
                }
            }

            selector.clearTriedServices();

            // Removes duplicates by AppName, keeping the first occurrence; GroupBy keeps groups in
            // order of first appearance. Example: AppData A, B, A gives items A, B, and the
            // warning below names A.
            var items = transaction.AppData == null ? null : transaction.AppData
                .GroupBy(app => app.AppName)
                .Select(appGroup => appGroup.First())
                .ToList();
            if (items != null && items.Count < transaction.AppData.Count)
            {
                var appNames = transaction.AppData
                    .GroupBy(app => app.AppName)
                    .Where(appGroup => appGroup.Count() > 1)
                    .Select(appGroup => appGroup.First().AppName).ToList();
                WingTraceHelper.Tracer.WriteWarning("FindPublishedItemsNoDetails - Duplicate Apps found: {0}", appNames.ToArrayString());
            }

            // The partial-enumeration total uses the deduplicated count. Example: 5 items and 2
            // bad apps log 2 of 7.
            var badAppsCount = transaction.BadAppsCount;
            if ((items != null) && (badAppsCount > 0))
            {
                WingPrivateLogger.LogPartialEnumeration(badAppsCount, items.Count + badAppsCount);
            }

            return items;
        }

        /// <summary>
        /// Splits the names into chunks of MAX_APPNAMES_PER_REQUEST and fetches each chunk with its
        /// own retrying request, filling one map. Example: 23 names make chunks of 10, 10 and 3, so
        /// three requests.
        /// </summary>
        public Dictionary<String, App> FindPublishedItemDetails(String[] appNames)
        {
            if (appNames == null)
            {
                throw new System.ArgumentException("application name list must be non-null");
            }

            var appMap = new Dictionary<String, App>();

            // The amount of information returned from the findPublishedItemDetails call
            // grows rapidly with the number of requested applications. Breaking the
            // request down into a number of smaller requests avoids the additional 
            // information gain per extra request becoming too small.
            var appNameChunks = CtxArrays.Chunk(appNames, MAX_APPNAMES_PER_REQUEST);
            // A chunk that is null, empty or starts with a null name is skipped rather than sent.
            foreach (var chunk in appNameChunks)
            {
                if (chunk != null && chunk.Length > 0 && chunk[0] != null)
                {
                    FindPublishedItemDetails(appMap, chunk);
                }
            }

            return appMap;
        }

        /// <summary>
        /// Fetches details for one chunk with an AllUserToken instead of the user's token. Later
        /// results for the same AppName overwrite earlier ones in dest, across chunks as well.
        /// </summary>
        private void FindPublishedItemDetails(Dictionary<String, App> dest, IEnumerable<String> appNames)
        {
            ApplistTransaction transaction = null;
            var requestDone = false;
            Exception lastException = null;
            var selector = GetServiceSelector();

            MPSService mpsService = null;
            while (!requestDone)
            {
                try
                {
                    mpsService = selector.getService();
                    if (mpsService != null)
                    {
                        var capabilities = CapabilitiesDiscoverer.discoverCapabilities(mpsService, IOConfig);
                        var hasMultiImageIcons = capabilities.Contains(MPSServiceCapabilityType.MULTI_IMAGE_ICONS);
                        var hasFullIconHash = capabilities.Contains(MPSServiceCapabilityType.FULL_ICON_HASH);
                        var wildcardClientTypes = capabilities.Contains(MPSServiceCapabilityType.WILDCARD_CLIENT_TYPES);
                        transaction = new ApplistTransaction(IOConfig, new AllUserToken(), mpsService) { ServerType = "all" };
                        transaction.RequestedClientTypes.AddRange(clientTypeStrings);
                        if (wildcardClientTypes)
                        {
                            transaction.RequestedClientTypes.Add(AllApplicationsClientTypePattern);
                        }

                        // Icon attributes depend on the service: without MULTI_IMAGE_ICONS the
                        // single "icon" attribute; with it and FULL_ICON_HASH only the hash, the
                        // data then coming from FindPublishedItemIcons; with it but no hash the
                        // configured high-colour icon list.
                        transaction.DesiredAttributes.Add("defaults");
                        transaction.DesiredAttributes.Add("file-type");
                        transaction.DesiredAttributes.Add("desktop-info");
                        if (hasMultiImageIcons)
                        {
                            if (hasFullIconHash)
                            {
                                transaction.DesiredAttributes.Add("full-icon-hash");
                            }
                            else
                            {
                                this.SetDesiredHighColorIconData(transaction);
                            }
                        }
                        else
                        {
                            transaction.DesiredAttributes.Add("icon");
                        }

                        // The chunk's names restrict the request to those items.
                        transaction.RequestAppNames.AddRange(appNames);
                        transaction.Transact();
                        requestDone = true;
                    }
                    else
                    {
                        WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                        throw new SourceUnavailableException("No XML services available", lastException);
                    }
                }
                catch (WireException we)
                {
                    WingTraceHelper.LaunchTracer.WriteError("findPublishedItemDetails - WireException: {0}", we.Message);
                    lastException = we;
                    selector.markFailed(mpsService);
                    LogException(transaction, we, MPSSourceLocaliser.GetXmlServiceFailed());
                }
                catch (TransactionStatusException tse)
                {
                    WingTraceHelper.LaunchTracer.WriteError("findPublishedItemDetails - TransactionStatusException: {0}", tse.Message);
                    if (tse.isEqual("CharlotteErrorUnspecified"))
                    {
                        lastException = tse;
                        selector.markTried(mpsService);
                        LogException(transaction, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    }
                    else
                    {
                        tse.logException(transaction);
                        throw;
                    }
                }
            }

            selector.clearTriedServices();

            var apps = transaction.AppData;
            if (apps != null)
            {
                var badAppsCount = transaction.BadAppsCount;
                if (badAppsCount > 0)
                {
                    WingPrivateLogger.LogPartialEnumeration(badAppsCount, apps.Count + badAppsCount);
                }

                foreach (var app in apps)
                {
                    dest[app.AppName] = app;
                }
            }
        }

        /// <summary>
        /// Uses the same chunking as FindPublishedItemDetails after turning the names into an
        /// array. Example: 12 names make two requests, of 10 and 2 names.
        /// </summary>
        public Dictionary<String, ImageData> FindPublishedItemIcons(IEnumerable<String> appNames)
        {
            if (appNames == null)
            {
                throw new ArgumentNullException("appNames");
            }

            var iconMap = new Dictionary<String, ImageData>();

            // Calls to findPublishedItemDetails are broken down into chunks based 
            // on the number of requested applications. There is a fair amount of
            // variation between the amount of icon data that is returned per request
            // and while it might be possible to collect this information to determine
            // the best chunk size to adopt this should result in a significant advantage
            var appNameChunks = CtxArrays.Chunk(appNames.ToArray(), MAX_APPNAMES_PER_REQUEST);
            foreach (var chunk in appNameChunks)
            {
                if (chunk != null && chunk.Length > 0 && chunk[0] != null)
                {
                    this.FindPublishedItemIcons(iconMap, chunk);
                }
            }

            return iconMap;
        }

        /// <summary>
        /// Fetches icons for one chunk in up to two requests chosen by
        /// RequestFullIconDataByPreference. NONE starts with the full-data request already done, so
        /// only multi-image icons are fetched; FULL_ONLY starts with multi-image done, so only full
        /// data is fetched; any other value fetches both. Results merge in appData, which survives
        /// retries, then become ImageData entries in dest.
        /// </summary>
        private void FindPublishedItemIcons(Dictionary<String, ImageData> dest, IEnumerable<String> appNames)
        {
            ApplistTransaction transaction = null;
            Exception lastException = null;
            var requestedIconDataType = this.globalConfig.RequestFullIconDataByPreference;
            var selector = GetServiceSelector();
            var appData = new Dictionary<String, App>();

            MPSService mpsService = null;
            var fullDataRequestDone = requestedIconDataType == FullIconDataType.NONE;
            var multiImageRequestDone = requestedIconDataType == FullIconDataType.FULL_ONLY;
            // Each flag is set right after its request succeeds, so if the full-data request
            // succeeds and the multi-image request then fails, the next service only repeats the
            // multi-image request.
            while (!fullDataRequestDone || !multiImageRequestDone)
            {
                try
                {
                    mpsService = selector.getService();
                    if (mpsService != null)
                    {
                        var capabilities = CapabilitiesDiscoverer.discoverCapabilities(mpsService, this.IOConfig);
                        
                        var hasMultiImageIcons = capabilities.Contains(MPSServiceCapabilityType.MULTI_IMAGE_ICONS);
                        var hasFullIconHash = capabilities.Contains(MPSServiceCapabilityType.FULL_ICON_HASH);
                        var hasFullIconData = capabilities.Contains(MPSServiceCapabilityType.FULL_ICON_DATA);

                        // A service without both capabilities ends the whole call with
                        // SourceIOException instead of being marked and skipped.
                        if (!hasMultiImageIcons || !hasFullIconHash)
                        {
                            throw new SourceIOException("Icons are only requested separately for farms that support multi-image-icons and full-icon-hash");
                        }

                        if (!fullDataRequestDone)
                        {
                            if (hasFullIconData)
                            {
                                transaction = this.FetchPublishedItemsFullIconData(mpsService, appNames);
                                fullDataRequestDone = true;
                                SetAppFullIconData(transaction, appData);
                            }
                            else
                            {
                                // Can't request full icon data, so update the multi image data to final
                                fullDataRequestDone = true;
                                // Example: FULL_ONLY on a service without FULL_ICON_DATA turns
                                // into a multi-image request on the same pass, so icon data still
                                // comes back.
                                multiImageRequestDone = false;
                            }
                        }

                        if (!multiImageRequestDone)
                        {
                            transaction = this.FetchPublishedItemsMultiIconData(mpsService, appNames);
                            multiImageRequestDone = true;
                            // Runs after the full-data merge, so for an app present in both
                            // responses the IconData comes from the multi-image response and the
                            // rest of the App object from the full-data response.
                            UpdateAppMultiImageIconData(transaction, appData);
                        }
                    }
                    else
                    {
                        WingPrivateLogger.LogAllXmlServicesFailed(farmConfig.Name);
                        throw new SourceUnavailableException("No XML services available", lastException);
                    }
                }
                catch (WireException we)
                {
                    WingTraceHelper.LaunchTracer.WriteError("findPublishedItemIcons - WireException: {0}", we.Message);
                    lastException = we;
                    selector.markFailed(mpsService);
                    LogException(transaction, we, MPSSourceLocaliser.GetXmlServiceFailed());
                }
                catch (TransactionStatusException tse)
                {
                    WingTraceHelper.LaunchTracer.WriteError("findPublishedItemIcons - TransactionStatusException: {0}", tse.Message);
                    if (tse.isEqual("CharlotteErrorUnspecified"))
                    {
                        lastException = tse;
                        selector.markTried(mpsService);
                        LogException(transaction, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    }
                    else
                    {
                        tse.logException(transaction);
                        throw;
                    }
                }
            }

            selector.clearTriedServices();

            // Convert all App results to ImageData results and store in the provided dictionary
            foreach (var app in appData)
            {
                // Only entries in appData are converted, keyed by AppName.
                dest[app.Key] = new ImageData(app.Value);
            }
        }

        /// <summary>
        /// Stores each app by AppName, replacing any earlier entry of the same name.
        /// </summary>
        private static void SetAppFullIconData(ApplistTransaction transaction, Dictionary<string, App> appData)
        {
            List<App> apps = transaction.AppData;
            LogPartialApplistEnumeration(apps, transaction);
            foreach (var app in apps)
            {
                appData[app.AppName] = app;
            }
        }

        /// <summary>
        /// For an app already stored by the full-data request only IconData is overwritten; apps
        /// not yet stored are added whole.
        /// </summary>
        private static void UpdateAppMultiImageIconData(ApplistTransaction transaction, Dictionary<string, App> appData)
        {
            List<App> apps = transaction.AppData;
            LogPartialApplistEnumeration(apps, transaction);
            App existingApp;
            bool hasExisting;
            foreach (var app in apps)
            {
                hasExisting = appData.TryGetValue(app.AppName, out existingApp);
                if (hasExisting)
                {
                    existingApp.IconData = app.IconData;
                }
                else
                {
                    appData[app.AppName] = app;
                }
            }
        }

        /// <summary>
        /// Logs bad apps against the total of good and bad ones, for example 8 apps and 1 bad app
        /// log 1 of 9; nothing is logged when the list is null or no app was bad.
        /// </summary>
        private static void LogPartialApplistEnumeration(List<App> items, ApplistTransaction transaction)
        {
            var badAppsCount = transaction.BadAppsCount;
            if (items != null && badAppsCount > 0)
            {
                WingPrivateLogger.LogPartialEnumeration(badAppsCount, items.Count + badAppsCount);
            }
        }

        /// <summary>
        /// Asks for the full-icon-data attribute for the chunk and runs the transaction; the caller
        /// checks FULL_ICON_DATA before calling.
        /// </summary>
        private ApplistTransaction FetchPublishedItemsFullIconData(
            MPSService mpsService,
            IEnumerable<string> appNames)
        {
            var transaction = this.CreatePublishedItemsIconDataTransaction(mpsService, appNames);
            transaction.DesiredAttributes.Add("full-icon-data");
            transaction.Transact();
            return transaction;
        }

        /// <summary>
        /// Asks for the configured set of high-colour icons for the chunk and runs the transaction.
        /// </summary>
        private ApplistTransaction FetchPublishedItemsMultiIconData(
            MPSService mpsService,
            IEnumerable<string> appNames)
        {
            var transaction = this.CreatePublishedItemsIconDataTransaction(mpsService, appNames);
            this.SetDesiredHighColorIconData(transaction);
            transaction.Transact();
            return transaction;
        }

        /// <summary>
        /// Common setup for the icon requests: AllUserToken, the configured client types without
        /// the wildcard, all server types and the chunk's names.
        /// </summary>
        private ApplistTransaction CreatePublishedItemsIconDataTransaction(MPSService mpsService, IEnumerable<string> appNames)
        {
            var transaction = new ApplistTransaction(this.IOConfig, new AllUserToken(), mpsService);
            transaction.RequestedClientTypes.AddRange(clientTypeStrings);
            transaction.ServerType = "all";
            transaction.RequestAppNames.AddRange(appNames);
            return transaction;
        }

        private void SetDesiredHighColorIconData(ApplistTransaction transaction)
        {
            // Always desire the 32x32 icon at 4-bit colour depth
            transaction.AddDesiredIcon("32", "4", "raw");

            // Add additional icons as specified by config
            HighColorIcons requestedHighColorIconSizes = this.globalConfig.RequestedHighColorIconSizes;
            // Example: sizes with SIZE_16 and SIZE_48 set request three icons: size 32 at depth 4,
            // size 16 at depth 32 and size 48 at depth 32.
            int desiredIconSizes = requestedHighColorIconSizes.getSizes();
            if ((desiredIconSizes & HighColorIcons.SIZE_16) != 0)
            {
                transaction.AddDesiredIcon("16", "32", "raw");
            }

            if ((desiredIconSizes & HighColorIcons.SIZE_32) != 0)
            {
                transaction.AddDesiredIcon("32", "32", "raw");
            }

            if ((desiredIconSizes & HighColorIcons.SIZE_48) != 0)
            {
                transaction.AddDesiredIcon("48", "32", "raw");
            }
        }

        /// <summary>
        /// Answered from the capabilities of the first service the selector yields; the check never
        /// returns an exception result, so no further service is consulted.
        /// </summary>
        public bool IsWorkflowSupported()
        {
            return this.PerformActionOnFirstAvailableService(this.TryGetIsWorkflowSupported);
        }

        private ServiceActionResult<bool> TryGetIsWorkflowSupported(MPSService mpsService)
        {
            var isWorkflowSupported = this.ServiceSupportsCapability(mpsService, MPSServiceCapabilityType.INLINE_WORKFLOW);
            return new ServiceActionResult<bool>(isWorkflowSupported);
        }

        /// <summary>
        /// Sends a subscription action for one item through PerformActionOnFirstAvailableService
        /// and returns the service's response, including any workflow question;
        /// userQuestionResponse is passed through as given.
        /// </summary>
        public SubscriptionEventResponse PerformSubscriptionAction(AccessToken accessToken, String internalName, SubscriptionAction action, String userQuestionResponse = null)
        {
            if (accessToken == null)
            {
                throw new System.ArgumentNullException("accessToken");
            }

            return this.PerformActionOnFirstAvailableService(mpsService =>
            {
                return this.TryPerformSubscriptionAction(mpsService, accessToken, internalName, action, userQuestionResponse);
            });
        }

        /// <summary>
        /// Wire errors and CharlotteErrorUnspecified return exception results so the next service
        /// is tried; other statuses are logged and rethrown.
        /// </summary>
        private ServiceActionResult<SubscriptionEventResponse> TryPerformSubscriptionAction(
            MPSService mpsService,
            AccessToken accessToken,
            string internalName,
            SubscriptionAction action,
            String userQuestionResponse)
        {
            SubscriptionEventTransaction transaction = null;
            try
            {
                transaction = new SubscriptionEventTransaction(this.IOConfig, mpsService)
                {
                    AccessToken = accessToken,
                    InName = internalName,
                    SubscriptionAction = action,
                    UserQuestionResponse = userQuestionResponse
                };

                transaction.Transact();

                var responseData = new SubscriptionEventResponse()
                {
                    InName = internalName,
                    SubscriptionId = transaction.SubscriptionId,
                    Status = transaction.SubscriptionStatus,
                    StatusMessage = transaction.SubscriptionStatusMessage,
                    WorkflowQuestion = transaction.WorkflowQuestion,
                    WorkflowQuestionUrl = transaction.WorkflowQuestionUrl
                };

                return new ServiceActionResult<SubscriptionEventResponse>(responseData);
            }
            catch (WireException we)
            {
                WingTraceHelper.LaunchTracer.WriteError("SubscriptionEvent - WireException: {0}", we.Message);
                LogException(transaction, we, MPSSourceLocaliser.GetXmlServiceFailed());
                return new ServiceActionResult<SubscriptionEventResponse>(we);
            }
            catch (TransactionStatusException tse)
            {
                WingTraceHelper.LaunchTracer.WriteError("SubscriptionEvent - TransactionStatusException: {0}", tse.Message);
                if (tse.isEqual("CharlotteErrorUnspecified"))
                {
                    LogException(transaction, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    return new ServiceActionResult<SubscriptionEventResponse>(tse);
                }
                else
                {
                    tse.logException(transaction);
                    throw;
                }
            }
        }

        /// <summary>
        /// A null or an empty internalName throws ArgumentNullException. The internal name and
        /// optional subscription id are sent with the request.
        /// </summary>
        public SubscriptionState GetSubscriptionState(AccessToken accessToken, String internalName, String subscriptionId = null, String locale = null)
        {
            if (accessToken == null)
            {
                throw new System.ArgumentNullException("accessToken");
            }

            if (String.IsNullOrEmpty(internalName))
            {
                throw new System.ArgumentNullException("internalName");
            }

            // The call to GetSubscriptionStates/TryGetSubscriptionStates can return multiple
            // results meaning we will need to iterate through the list to return only the one
            // requested by the caller.
            var subscriptionStates = this.PerformActionOnFirstAvailableService(
                (mpsService) => this.TryGetSubscriptionStates(mpsService, accessToken, locale, internalName, subscriptionId));

            // Ordinal, case-sensitive match; returns null when no state has the requested InName.
            var requestedSubscriptionState = subscriptionStates.FirstOrDefault(s => s.InName.Equals(internalName, StringComparison.Ordinal));
            return requestedSubscriptionState;
        }

        /// <summary>
        /// Returns every state the service reports for the token, with no name or subscription id
        /// sent.
        /// </summary>
        public List<SubscriptionState> GetSubscriptionStates(AccessToken accessToken, String locale = null)
        {
            if (accessToken == null)
            {
                throw new System.ArgumentNullException("accessToken");
            }

            var subscriptionStates = this.PerformActionOnFirstAvailableService(
                (mpsService) => this.TryGetSubscriptionStates(mpsService, accessToken, locale));

            return subscriptionStates;
        }

        /// <summary>
        /// Maps each state in the response to the SubscriptionState type used by callers, copying
        /// only InName, Status and StatusMessage.
        /// </summary>
        private ServiceActionResult<List<SubscriptionState>> TryGetSubscriptionStates(
            MPSService mpsService,
            AccessToken accessToken,
            String locale,
            string internalName = null,
            string subscriptionId = null)
        {
            SubscriptionStatusTransaction transaction = null;
            try
            {
                transaction = new SubscriptionStatusTransaction(this.IOConfig, mpsService)
                {
                    AccessToken = accessToken,
                    InName = internalName,
                    SubscriptionId = subscriptionId,
                    Locale = locale
                };
                transaction.Transact();
                var states = transaction.SubscriptionStates.Select((nfuseSubscriptionState) =>
                {
                    return new SubscriptionState()
                    {
                        InName = nfuseSubscriptionState.InName,
                        Status = nfuseSubscriptionState.Status,
                        StatusMessage = nfuseSubscriptionState.StatusMessage
                    };
                }).ToList();

                return new ServiceActionResult<List<SubscriptionState>>(states);
            }
            catch (WireException we)
            {
                WingTraceHelper.LaunchTracer.WriteError("SubscriptionStatus - WireException: {0}", we.Message);
                LogException(transaction, we, MPSSourceLocaliser.GetXmlServiceFailed());
                return new ServiceActionResult<List<SubscriptionState>>(we);
            }
            catch (TransactionStatusException tse)
            {
                WingTraceHelper.LaunchTracer.WriteError("SubscriptionStatus - TransactionStatusException: {0}", tse.Message);
                if (tse.isEqual("CharlotteErrorUnspecified"))
                {
                    LogException(transaction, tse, MPSSourceLocaliser.GetXmlServiceTried());
                    return new ServiceActionResult<List<SubscriptionState>>(tse);
                }
                else
                {
                    tse.logException(transaction);
                    throw;
                }
            }
        }

        /// <summary>
        /// Outcome of one attempt on one service. The value constructor always means success, even
        /// for false or null; only the exception constructor means failure and lets
        /// PerformActionOnFirstAvailableService try another service. Example: a result built from
        /// false stops the retries and returns false.
        /// </summary>
        private class ServiceActionResult<TResult>
        {
            public ServiceActionResult(TResult result)
            {
                this.Success = true;
                this.Result = result;
            }

            public ServiceActionResult(Exception exception)
            {
                this.Success = false;
                this.Exception = exception;
            }

            public bool Success { get; private set; }

            public TResult Result { get; private set; }

            public Exception Exception { get; private set; }
        }

        /// <summary>
        /// Each operation takes one selector at its start and uses it for all its getService, mark
        /// and clear calls.
        /// </summary>
        private ServiceSelector<MPSService> GetServiceSelector()
        {
            return servicePool.getServiceSelector();
        }

        /// <summary>
        /// Releases IOConfig and sets the property to null, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (IOConfig != null)
            {
                IOConfig.dispose();
                IOConfig = null;
            }
        }

        /// <summary>
        /// Logs through the exception together with the service status text, which callers take
        /// from MPSSourceLocaliser's failed or tried messages.
        /// </summary>
        private static void LogException(ParsedTransaction transaction, XmlClientException e, string xmlServiceStatus)
        {
            e.logException(transaction, xmlServiceStatus);
        }

        /// <summary>
        /// Only a PasswordBasedToken has a password to expire; any other token kind is left
        /// unchanged.
        /// </summary>
        private static void SetPasswordExpired(AccessToken ac)
        {
            var pbtok = ac as PasswordBasedToken;
            if (pbtok != null)
            {
                pbtok.ExpirePassword();
            }
        }
    }
}
