/*
 * Configures a roaming service by turning each admin call into a PowerShell command that runs
 * through the base module's command runner. The two install methods lazily fetch a host base URL
 * and a site id once, from a utilities service resolved at first use. They pass these, with a
 * fixed virtual path and an HTTPS flag taken from the URL scheme, as named parameters to module
 * cmdlets. Most other operations build a typed command object, run it, then read the result back
 * from that command's properties. Export reads all services and all gateways, filters services by
 * reference, and maps DTO enums to discovery types, throwing on any value with no mapping.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Obrotro.DeliveryServices.CoreUtilities;
using System.ComponentModel;
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System.Runtime.CompilerServices;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell
{
    /// <summary>
    /// Provides services for managing the configuration of Roaming service
    /// </summary>
    public class RoamingBL : PowerShellModule, IRoamingBL
    {
        /// <summary>
        /// Fixed virtual path handed to Install-DSRoamingFeature; callers cannot choose another.
        /// </summary>
        const string DefaultRoamingVirtualPath = "/Obrotro/Roaming";

        /// <summary>
        /// Fixed virtual path handed to Install-DSAGDiscoverFeature.
        /// </summary>
        const string DefaultAGDiscoverVirtualPath = "/AGServices";

        /// <summary>
        /// Cached by EnsureInitialized; read only through the SiteId property so it is filled
        /// before use.
        /// </summary>
        long siteId;
        /// <summary>
        /// Cached by EnsureInitialized; read only through the HostBaseUrl property.
        /// </summary>
        string hostBaseUrl;
        /// <summary>
        /// Zero until EnsureInitialized has stored both values, then 1; it is written last so a
        /// reader that sees 1 finds the other two fields already set.
        /// </summary>
        int initialized;

        /// <summary>
        /// Creates a new instance of the roaming service configuraion
        /// </summary>
        /// <param name="commandRunnerFactory">factory to creating command runners</param>
        public RoamingBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            // Construction does no lookups; the base URL and site id are fetched only when an
            // install method first needs them.
            Logger.TraceInfo("Constructed RoamingBL");
            // Name and module file are handed to the PowerShellModule base; the module path is
            // relative, not rooted.
            this.Name = "RoamingModule";
            this.ModuleFile = @"Cmdlets\RoamingRecordsModule.psm1";
        }

        /// <summary>
        /// Each read goes through EnsureInitialized, so the first access pays for the utilities
        /// lookup and later reads return the cached string.
        /// </summary>
        private string HostBaseUrl
        {
            get
            {
                this.EnsureInitialized();
                return this.hostBaseUrl;
            }
        }

        /// <summary>
        /// Same lazy pattern as HostBaseUrl; both values come from one GetBaseHostUri call, so they
        /// always belong together.
        /// </summary>
        private long SiteId
        {
            get
            {
                this.EnsureInitialized();
                return this.siteId;
            }
        }

        /// <summary>
        /// Fills the cached URL and site id on first call and does nothing afterwards. The zero
        /// check is a plain read, so two threads arriving together may each run the lookup and
        /// store their values; the later writes replace the earlier ones.
        /// </summary>
        private void EnsureInitialized()
        {
            if (this.initialized == 0)
            {
                // Resolved here rather than in the constructor, so building a RoamingBL does not
                // require IUtilitiesBL to be registered yet.
                var utilitiesBL = IoC.Resolve<IUtilitiesBL>();

                string hostBaseUrl;
                long siteId;
                // One call returns both values through out parameters; locals are used because
                // fields cannot be passed by ref to Interlocked until the values are known.
                utilitiesBL.GetBaseHostUri(out hostBaseUrl, out siteId);

                // Interlocked.Exchange acts as a full fence, so these two stores are visible
                // before the flag below flips to 1.
                System.Threading.Interlocked.Exchange(ref this.hostBaseUrl, hostBaseUrl);
                System.Threading.Interlocked.Exchange(ref this.siteId, siteId);
                // Set last: if GetBaseHostUri throws, the flag stays 0 and the next access retries
                // the lookup.
                System.Threading.Interlocked.Exchange(ref this.initialized, 1);
            }
        }

        #region Roaming Site

        /// <summary>
        /// Installs the Roaming feature on the API virtual application.
        /// This creates the features if they don't exist or updates them if they do, leaving the initial creation to 
        /// handle only the basic RoamingSite.
        /// </summary>
        [Localizable(false)]
        public bool InstallRoamingFeature()
        {
            Logger.TraceInfo("Install roaming feature - begin");
            // new Uri needs an absolute URI, so a relative or malformed base URL throws
            // UriFormatException here before any cmdlet runs.
            var uri = new Uri(HostBaseUrl);
            var isSecure = uri.Scheme == Uri.UriSchemeHttps;

            // Keys are cmdlet parameter names. AllowedAudience receives the same base URL as
            // HostBaseUrl, and SiteId triggers the lazy lookup if it has not yet run.
            var psRowNumber =
                RunCommandSingleResult("Install-DSRoamingFeature",
                                       new Dictionary<string, object>
                                            {
                                                {"SiteId", SiteId},
                                                {"VirtualPath", DefaultRoamingVirtualPath},
                                                {"HostBaseUrl", HostBaseUrl},
                                                {"AllowedAudience", HostBaseUrl},
                                                {"UseHttps", isSecure}
                                            });

            // A null result counts as false; a non-null result whose BaseObject is not a bool
            // throws InvalidCastException on the unbox.
            var result = psRowNumber != null && (bool)psRowNumber.BaseObject;
            // The trace labels the returned flag as whether the feature was newly created.
            Logger.TraceInfo("Install roaming feature newly created: {0} - finish", result);
            return result;
        }

        /// <summary>
        /// Install the AGDiscover feature on the API virtual application.
        /// This creates the features if they don't exist or updates them if they do, leaving the initial creation to 
        /// handle only the basic RoamingSite.
        /// </summary>
        [Localizable(false)]
        public bool InstallAGDiscoverFeature()
        {
            Logger.TraceInfo("Install AGDiscover feature - begin");
            var uri = new Uri(HostBaseUrl);
            var isSecure = uri.Scheme == Uri.UriSchemeHttps;

            // Same parameters as the roaming install except that AllowedAudience is not passed,
            // and the path is the AGServices one.
            var psRowNumber =
                RunCommandSingleResult("Install-DSAGDiscoverFeature",
                                       new Dictionary<string, object>
                                            {
                                                {"SiteId", SiteId},
                                                {"VirtualPath", DefaultAGDiscoverVirtualPath},
                                                {"HostBaseUrl", HostBaseUrl},
                                                {"UseHttps", isSecure}
                                            });

            // Same result handling as the roaming install: null yields false and a non-bool result
            // throws.
            var result = psRowNumber != null && (bool)psRowNumber.BaseObject;
            Logger.TraceInfo("Install AGDiscover feature newly created: {0} - finish", result);
            return result;
        }

        /// <summary>
        /// Gets information about the roaming site.
        /// </summary>
        /// <returns>GetRoamingSite result</returns>
        public RoamingSiteSummary GetRoamingSite()
        {
            // Runs the summary command and returns only its Summary, discarding the rest of the
            // command object.
            return RunGetRoamingSite().Summary;
        }

        #endregion

        #region Auth Cert

        /// <summary>
        /// Implmentation of IRoamingBL.
        /// </summary>
        [Localizable(false)]
        public void AddAuthenticationCertificate(string authServiceId, string authServiceTokenIssuerUrl, string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate)
        {
            // Logs the ids and issuer URL but not the certificate itself.
            Logger.TraceInfo("Roaming: AddRoamingAuthenticationCertificate authServiceId:{0}, authServiceTokenIssuerUrl:{1} authServiceCertId:{2}", authServiceId, authServiceTokenIssuerUrl, authServiceTokenCertificateId);
            
            // Only the certificate's thumbprint reaches the cmdlet, so the certificate must
            // already be somewhere the cmdlet can find by thumbprint. A null certificate throws
            // here before the command runs.
            RunCommand("Add-DSRoamingAuthenticationCertificate",
                                            new Dictionary<string, object>
                                                {
                                                    {"AuthProducerServiceId", authServiceId},
                                                    {"AuthCertificateId", authServiceTokenCertificateId},
                                                    {"AuthCertificateThumbprint", authServiceTokenCertificate.Thumbprint},                                                    
                                                    {"TokenIssuerUrl", authServiceTokenIssuerUrl},
                                                });
        }
        
 
        
        /// <summary>
        /// Implementation of IRoamingBL
        /// Updates the authentication certificate
        /// </summary>
        /// <param name="authServiceTokenCertificateId">The certificate id</param>
        /// <param name="authServiceTokenCertificate">The authentication service certificate</param>
        public void UpdateAuthenticationCertificate(string authServiceTokenCertificateId, ICertificate authServiceTokenCertificate)
        {
            Logger.TraceInfo("Updating Authentication certificate for the Roaming service.");
            // Wrapped in a typed command object rather than a cmdlet name with a parameter
            // dictionary.
            var updateAuthenticationServiceCertificate = new UpdateAuthenticationCertificate(authServiceTokenCertificateId, authServiceTokenCertificate);
            // Uses a fresh runner from CommandRunnerFactory instead of the base RunCommand used
            // elsewhere in this class.
            CommandRunnerFactory.Create().RunCommand(updateAuthenticationServiceCertificate);
        }

        #endregion

        #region Merchandizing

        public void UpdateMerchandisingServers(IISSiteDetails iisSiteDetails, IEnumerable<string> servers)
        {
            Logger.TraceInfo(Properties.Resources.AuthenticationBL_UpdateMerchandisingServers_Updating_Merchandising_Servers_list_for_the_Authentication_Service);
            // Like the certificate update, this runs on a newly created runner rather than through
            // the base RunCommand.
            CommandRunnerFactory.Create().RunCommand(new UpdateMerchandisingServersCommand(iisSiteDetails, servers));
        }

        #endregion

        #region Beacons

        /// <summary>
        /// The whole list is passed to one command; the trace does not record how many beacons it
        /// holds.
        /// </summary>
        public void SetExternalBeacons(List<BeaconDTO> beacons)
        {
			Logger.TraceInfo("Update Beacons");			
            var command = new SetExternalBeaconsCommand(beacons);
            RunCommand(command);
        }

        /// <summary>
        /// Passes the single beacon straight to its command with no validation here.
        /// </summary>
        public void SetInternalBeacon(BeaconDTO beacon)
        {
            Logger.TraceInfo("Set internal beacon");
            var command = new SetInternalBeaconCommand(beacon);
            RunCommand(command);
        }

        /// <summary>
        /// One beacon per call; each call is a separate command run.
        /// </summary>
        public void AddExternalBeacon(BeaconDTO beacon)
        {
            Logger.TraceInfo("Add external beacon");
            var command = new AddExternalBeaconCommand(beacon);
            RunCommand(command);
        }

        /// <summary>
        /// The helper logs the beacon count, so a command that leaves Beacons null throws there
        /// rather than returning null.
        /// </summary>
        public List<BeaconDTO> GetBeacons(BeaconType beaconType)
        {
            var command = RunGetBeaconsCommand(beaconType);
            return command.Beacons;
        }
        #endregion

        #region Gateways

		/// <summary>
		/// Passes the whole gateway list to one command that adds beacons from it.
		/// </summary>
		public void AddBeaconsFromGateways(List<GatewayDTO> gateways)
		{
			Logger.TraceInfo("Add beacons from gateways");
			var command = new AddBeaconsFromGatewaysCommand(gateways);
			RunCommand(command);
		}
        /// <summary>
        /// Each gateway version has its own command type; the DTO is not inspected here to pick
        /// one, so the caller chooses the method.
        /// </summary>
        public void AddV5Gateway(GatewayDTO gateway)
        {
            Logger.TraceInfo("Add V5 Gateway");
            var command = new AddV5GatewayCommand(gateway);
            RunCommand(command);
        }

        public void AddV9Gateway(GatewayDTO gateway)
        {
            Logger.TraceInfo("Add V9 Gateway");
            var command = new AddV9GatewayCommand(gateway);
            RunCommand(command);
        }

        public void AddV10Gateway(GatewayDTO gateway)
        {
            Logger.TraceInfo("Add V10 Gateway");
            var command = new AddV10GatewayCommand(gateway);
            RunCommand(command);
        }

        /// <summary>
        /// Returns the list the command filled; the helper's count log throws if that list is null.
        /// </summary>
        public List<GatewayDTO> GetGateways()
        {
            var command = RunGetGatewaysCommand();
            return command.Gateways;
        }

        /// <summary>
        /// The command's result is not read, unlike UpdateService, which returns its Updated flag.
        /// </summary>
        public void UpdateGateway(GatewayDTO gateway)
        {
            var command = new UpdateGatewayCommand(gateway);
            RunCommand(command);
        }

        public void RemoveGateway(GatewayDTO gateway)
        {
            // gateway.ID is read for the trace, so a null gateway throws NullReferenceException
            // before the command is built.
            Logger.TraceInfo("Remove gateway with Id {0}", gateway.ID);
            var command = new RemoveGatewayCommand(gateway);
            RunCommand(command);
        }

        #endregion

        #region Services

        /// <summary>
        /// Every call runs the command afresh; nothing is cached.
        /// </summary>
        public List<ServiceDTO> GetServices()
        {
            var command = this.RunGetServicesCommand();
            return command.Services;
        }

        /// <summary>
        /// Returns whatever the command leaves in Service; the trace shows that value, including
        /// when it is null.
        /// </summary>
        public ServiceDTO GetService(string serviceRef)
        {
            Logger.TraceInfo("Get Service '{0}' - begin", serviceRef);
            var command = new GetServiceCommand(serviceRef);
            this.RunCommand(command);
            var result = command.Service;
            Logger.TraceInfo("Get Service finish - {0}", result);
            return result;
        }

        /// <summary>
        /// Two separate command runs with the same DTO. If the update throws, the service added by
        /// the first command remains.
        /// </summary>
        public void AddService(ServiceDTO newService)
        {
            Logger.TraceInfo("Add service");
            var command = new AddServiceCommand(newService);
            RunCommand(command);

            // The UpdateServiceCommand result is not checked, unlike UpdateService, which returns
            // command.Updated.
            var command2 = new UpdateServiceCommand(newService);
            RunCommand(command2);
        }

        public void RemoveService(ServiceDTO service)
        {
            var command = new RemoveServiceCommand(service);
            this.RunCommand(command);
        }

        /// <summary>
        /// Returns the command's Updated flag; the helper logs it before it is returned.
        /// </summary>
        public bool UpdateService(ServiceDTO service)
        {
            var command = RunUpdateServiceCommand(service);
            return command.Updated;
        }

        #endregion

        #region Accounts

        public void SetAccounts(List<AccountDto> accounts)
        {
            // accounts.Count is read for the trace, so a null list throws before any command runs.
            Logger.TraceInfo("Update Accounts {0} - begin", accounts.Count);
            var setAccounts = new SetAccountsCommand(accounts);
            this.RunCommand(setAccounts);
            Logger.TraceInfo("Update Accounts - end");
        }

        /// <summary>
        /// Returns the command's Account as is; the trace prints it even when null.
        /// </summary>
        public AccountDto GetAccount(string accountId)
        {
            Logger.TraceInfo("Get Account '{0}' - begin", accountId);
            var command = new GetAccountCommand(accountId);
            this.RunCommand(command);
            var result = command.Account;
            Logger.TraceInfo("Get Account finish - {0}", result);
            return result;
        }

        /// <summary>
        /// Gets an account from a service
        /// </summary>
        /// <param name="serviceRef">Reference to the service</param>
        /// <returns>The associated account</returns>
        public AccountDto GetAccountFromService(string serviceRef)
        {
            // Fetches every account on each call. It returns the first account listing the
            // reference, or null if none does. String == is an ordinal, case-sensitive match, and
            // an account whose AnnotatedServices is null throws.
            return GetAccounts().FirstOrDefault(account => 
                account.AnnotatedServices.Any(service => service.ServiceRef == serviceRef));
        }

        public List<AccountDto> GetAccounts()
        {
            var command = this.RunGetAccountsCommand();
            return command.Accounts;
        }

        /// <summary>
        /// Updates the Account's overridable properties.
        /// </summary>
        /// <param name="account">Account to update</param>
        public void UpdateAccount(AccountDto account)
        {
            // account.Id is read for the trace, so a null account throws before the command is
            // built.
            Logger.TraceInfo("Update Account '{0}' - begin", account.Id);
            var command = new UpdateAccountCommand(account);
            this.RunCommand(command);
            Logger.TraceInfo("Update Service finish");
        }

        /// <summary>
        /// Adds a new Account or updates an existing one
        /// <param name="newAccount">The new account's details.</param>
        /// </summary>
        public void AddOrUpdateAccount(AccountDto newAccount)
        {
            // Reads the current accounts once and decides by Id. An existing Id goes through
            // UpdateAccount; a new one is appended and the full list is written back with
            // SetAccounts.
            var existingAccounts = this.RunGetAccountsCommand().Accounts;
            if (existingAccounts.Any(acc => acc.Id == newAccount.Id))
            {
                this.UpdateAccount(newAccount);
            }
            else
            {
                // Copies the existing list and appends the new account; for existing [A, B] and
                // new C, SetAccounts receives [A, B, C].
                var allAccounts = new List<AccountDto>(existingAccounts) { newAccount };
                this.SetAccounts(allAccounts);
            }
        }

        /// <summary>
        /// Updates the remote access type for the given account.
        /// </summary>
        /// <param name="serviceRef">Reference to the account to update</param>
        /// <param name="remoteAccessType">The new remote access type</param>
        public void SetAccountRemoteAccessType(string serviceRef, RemoteAccessTypeDto remoteAccessType)
        {
            // The reference and access type go into the command unchanged; no lookup happens here.
            var command = new SetAccountRemoteAccessCommand(serviceRef, remoteAccessType);
            this.RunCommand(command);
        }

        /// <summary>
        /// Sets the receiver updater for the given account to use the given plugins.
        /// </summary>
        /// <param name="serviceRef">Reference to the account to update</param>
        /// <param name="pluginIds">plugin Ids</param>
        public void SetAccountReceiverObrotroUpdater(string serviceRef, IEnumerable<Guid> pluginIds)
        {
            // The plugin ids sequence is passed to the command as is.
            var command = new SetAccountReceiverObrotroUpdaterCommand(serviceRef, pluginIds);
            this.RunCommand(command);
        }

        /// <summary>
        /// Sets the receiver updater for the given account to use the given merchandising server.
        /// </summary>
        /// <param name="serviceRef">Reference to the account to update</param>
        /// <param name="serverUrl">The merchandising url</param>
        public void SetAccountReceiverMerchandisingServerUpdater(string serviceRef, string serverUrl)
        {
            // The server URL is not parsed or checked here.
            var command = new SetAccountReceiverMerchandisingServerUpdaterCommand(serviceRef, serverUrl);
            this.RunCommand(command);
        }

        /// <summary>
        /// Turns off receiver updates for the given account.
        /// </summary>
        /// <param name="serviceRef">Reference to the account to update</param>
        public void SetAccountNoReceiverUpdater(string serviceRef)
        {
            // Runs one command for the given reference.
            var command = new SetAccountNoReceiverUpdatesCommand(serviceRef);
            this.RunCommand(command);
        }

        #endregion

        /// <summary>
        /// Removes the Store from any reference in any Account or Service
        /// </summary>
        /// <param name="iisSiteDetails">The details of the store to be removed</param>
        public void RemoveStoreFromServicesAndAccounts(IISSiteDetails iisSiteDetails)
        {
            // A single command covers both services and accounts.
            var command = new RemoveStoreFromServicesAndAccountsCommand(iisSiteDetails);
            this.RunCommand(command);
        }

        /// <summary>
        /// Sets the gateways to the specified service.
        /// </summary>
        /// <param name="serviceRef">Service to set the gateways for</param>
        /// <param name="gateways">Gateways to set on the service</param>
        public void SetServiceGateways(string serviceRef, IList<GatewayDTO> gateways)
        {
            // The gateway list is passed to the command unchanged.
            var command = new SetServiceGatewaysCommand(serviceRef, gateways);
            this.RunCommand(command);
        }

        /// <summary>
        /// Gets the services that use any gateway.
        /// </summary>
        /// <returns>A dictionary of the services that use any gateway.</returns>
        public IDictionary<string, string> GetServicesUsingGateways()
        {
            // Returns a dictionary from the command; its Count is logged, so a null result throws
            // here.
            Logger.TraceInfo("List Services using any Gateway - begin");
            var command = new GetServicesUsingGatewaysCommand();
            RunCommand(command);
            var result = command.Services;
            Logger.TraceInfo("List Services using any Gateway finish - {0}", result.Count);
            return result;
        }

        public IDictionary<string, string> GetServicesUsingGateway(string gatewayId)
        {
            // Same as the any-gateway query but limited to one id; a null Services result throws
            // on the Count read.
            Logger.TraceInfo("List Services using Gateway '{0}' - begin", gatewayId);
            var command = new GetServicesUsingGatewayCommand(gatewayId);
            RunCommand(command);
            var result = command.Services;
            Logger.TraceInfo("List Services using Gateway finish - {0}", result.Count);
            return result;
        }

        /// <summary>
        /// Gets discovery document for a given service reference.
        /// </summary>
        /// <param name="serviceRef">Id of the service</param>
        public serviceListType ExportServiceRecord(string serviceRef)
        {
            // Reuses the bulk export with a one-item filter. FirstOrDefault gives null when no
            // service has that reference.
            var services = this.ExportServiceRecords(new List<string> { serviceRef });
            return services.Service.FirstOrDefault();
        }

        /// <summary>
        /// Gets all configured services.
        /// </summary>
        public Services ExportServiceRecords(List<string> serviceRefs = null)
        {
            // A null serviceRefs means no filter, so all services are exported.
            var services = this.RunGetServicesCommand().Services;
            if (serviceRefs != null)
            {
                // Keeps only listed references, matched with an ordinal, case-sensitive comparer:
                // a filter ["abc"] drops a service named "ABC". An empty list removes every
                // service and yields an empty array.
                services.RemoveAll(service => !serviceRefs.Contains(service.ServiceRef, StringComparer.Ordinal));
            }
            // Gateways are fetched once and shared by every record built below, even when no
            // service references them.
            var gateways = this.RunGetGatewaysCommand().Gateways;

            var servicesList = new Services
                {
                    Service = services.Select(serviceDto => CreateServiceRecord(serviceDto, gateways)).ToArray()
                };
            return servicesList;
        }

        /// <summary>
        /// Builds one discovery record from a service DTO. Gateway references are resolved against
        /// the full gateway list passed in; the rest are copied or converted field by field.
        /// </summary>
        private static serviceListType CreateServiceRecord(ServiceDTO serviceDto, List<GatewayDTO> gateways)
        {
            var serviceRecord =
                new serviceListType
                {
                    SRID = serviceDto.ID,
                    type = serviceDto.ServiceType.ToDTOString(),
                    Name = serviceDto.Name,
                    Address = new addressType { Value = serviceDto.Address },
                    Gateways = ToGateways(serviceDto.GatewayRefs, gateways),
                    Beacons =
                        new beaconListType
                        {
                            Internal = ToBeaconAddresses(serviceDto.InternalBeacons),
                            External = ToBeaconAddresses(serviceDto.ExternalBeacons)
                        }
                };
            return serviceRecord;
        }

        /// <summary>
        /// Returns null, not an empty array, when the service has no gateway references or no
        /// gateways exist at all.
        /// </summary>
        private static gatewayType[] ToGateways(List<GatewayRefDto> gatewayRefs, List<GatewayDTO> gateways)
        {
            if (gatewayRefs.IsNullOrEmpty() || gateways.IsNullOrEmpty())
            {
                return null;
            }

            // ToDictionary throws ArgumentException if two gateways share an ID.
            var gatewayLookup = gateways.ToDictionary(gateway => gateway.ID);
            // References keep their order, and any reference whose id has no matching gateway is
            // dropped. For refs [g1, gX, g2] with gateways g1 and g2, the result holds g1 then g2,
            // each with its own Default flag.
            return gatewayRefs.Select(gatewayRef => new { Ref = gatewayRef, Details = gatewayLookup.GetOrDefault(gatewayRef.RefId) })
                                    .Where(x => x.Details != null)
                                    .Select(x => ToGateway(x.Details, x.Ref.Default))
                                    .ToArray();
        }

        /// <summary>
        /// Fields are copied or converted one by one; an unmapped logon, edition or rewrite value
        /// throws from its converter and aborts the whole export.
        /// </summary>
        private static gatewayType ToGateway(GatewayDTO gateway, bool isDefault)
        {
            return 
                new gatewayType
                {
                    Auth =
                        ToAuthType(gateway.Logon, gateway.SmartCardFallback),
                    Edition =
                        ToEditionType(gateway.Edition),
                    Default =
                        isDefault,
                    Location =
                        gateway.Address,
                    Name =
                        gateway.Name,
                    RewriteMode =
                        ToRewriteMode(gateway.RWMode)
                };
        }

        /// <summary>
        /// Maps rewrite modes one to one; any value outside the three cases throws.
        /// </summary>
        private static rewriteModeType ToRewriteMode(Obrotro.DeliveryServices.Admin.RoamingModel.DTO.RewriteMode rwMode)
        {
            switch (rwMode)
            {
                case RewriteMode.NONE:
                    return rewriteModeType.NONE;
                case RewriteMode.ENTCVPN_RW:
                    return rewriteModeType.ENTCVPN_RW;
                case RewriteMode.SG_RW:
                    return rewriteModeType.SG_RW;
                default:
                    throw new ArgumentException("Unexpected rewrite mode: " + rwMode, "rwMode");
            }
        }

        /// <summary>
        /// Both logon types are converted first, so an unmapped value throws before
        /// DiscoveryDtoUtilities combines them.
        /// </summary>
        internal static authType ToAuthType(LogonType primaryLogonType, LogonType fallbackLogonType)
        {
            return DiscoveryDtoUtilities.GetGatewayAuthType(ToAuthType(primaryLogonType), ToAuthType(fallbackLogonType));
        }

        /// <summary>
        /// Maps each LogonType case to the authType of the same name; any other value throws
        /// ArgumentException.
        /// </summary>
        private static authType ToAuthType(LogonType logonType)
        {
            switch (logonType)
            {
                case LogonType.Domain:
                    return authType.Domain;
                case LogonType.DomainAndRSA:
                    return authType.DomainAndRSA;
                // GatewayKnows is exported as it is, so the choice of authentication is left to
                // the gateway.
                case LogonType.GatewayKnows:
                    return authType.GatewayKnows;
                case LogonType.None:
                    return authType.None;
                case LogonType.RSA:
                    return authType.RSA;
                case LogonType.SMS:
                    return authType.SMS;
                case LogonType.SmartCard:
                    return authType.SmartCard;
                default:
                    throw new ArgumentException("Unexpected logon type: " + logonType, "logonType");
            }
        }

        /// <summary>
        /// Maps the three AccessGateway values to matching editions; any other value throws.
        /// </summary>
        internal static editionType ToEditionType(AccessGateway gatewayVersion)
        {
            switch (gatewayVersion)
            {
                case AccessGateway.Standard:
                    return editionType.Standard;
                case AccessGateway.Advanced:
                    return editionType.Advanced;
                case AccessGateway.Enterprise:
                    return editionType.Enterprise;
                default:
                    throw new ArgumentException("Unexpected AccessGateway type: " + gatewayVersion, "gatewayVersion");
            }
        }

        private static string[] ToBeaconAddresses(IEnumerable<BeaconDTO> beacons)
        {
            // A null beacon list stays null rather than becoming an empty array; otherwise
            // addresses are returned in the same order.
            return beacons == null ? null : beacons.Select(beacon => beacon.Address).ToArray();
        }

        #region run commands

        /// <summary>
        /// Returns the whole command so callers read its results; the count log throws if Beacons
        /// is null.
        /// </summary>
        private GetBeaconsCommand RunGetBeaconsCommand(BeaconType beaconType)
        {
            Logger.TraceInfo("List Beacons");
            var getBeaconsCommand = new GetBeaconsCommand(beaconType);
            RunCommand(getBeaconsCommand);
            Logger.TraceInfo("List Beacons finish - count {0}", getBeaconsCommand.Beacons.Count);
            return getBeaconsCommand;
        }

        /// <summary>
        /// Shared by GetGateways and the export path; the count is logged after the run.
        /// </summary>
        private GetGatewaysCommand RunGetGatewaysCommand()
        {
            Logger.TraceInfo("List Gateways - begin");
            var command = new GetGatewaysCommand();
            RunCommand(command);
            Logger.TraceInfo("List Gateways finish - {0}", command.Gateways.Count);
            return command;
        }

        /// <summary>
        /// Returns the command so UpdateService can read Updated after it has been logged.
        /// </summary>
        private UpdateServiceCommand RunUpdateServiceCommand(ServiceDTO service)
        {
            Logger.TraceInfo("Update Service '{0}' - begin", service.ID);
            var command = new UpdateServiceCommand(service);
            this.RunCommand(command);
            Logger.TraceInfo("Update Service finish - {0}", command.Updated);
            return command;
        }

        /// <summary>
        /// Shared by GetServices and the export; the export then filters the returned list in place
        /// with RemoveAll.
        /// </summary>
        private GetServicesCommand RunGetServicesCommand()
        {
            Logger.TraceInfo("List Services - begin");
            var command = new GetServicesCommand();
            this.RunCommand(command);
            Logger.TraceInfo("List Services finish - {0}", command.Services.Count);
            return command;
        }

        /// <summary>
        /// Shared by GetAccounts and AddOrUpdateAccount; the count log throws if Accounts is null.
        /// </summary>
        private GetAccountsCommand RunGetAccountsCommand()
        {
            Logger.TraceInfo("List Accounts - begin");
            var command = new GetAccountsCommand();
            this.RunCommand(command);
            Logger.TraceInfo("List Accounts finish - {0}", command.Accounts.Count);
            return command;
        }

        /// <summary>
        /// Logs begin and finish only, because the summary has no count to report.
        /// </summary>
        private GetRoamingServiceSummaryCommand RunGetRoamingSite()
        {
            Logger.TraceInfo("Get roaming site - begin");
            var command = new GetRoamingServiceSummaryCommand();
            RunCommand(command);
            Logger.TraceInfo("Get roaming site - finish");
            return command;
        }

        #endregion
    }
}
