/*
 * Turns a flat dictionary of string settings, looked up by upper-cased key names, into a typed Web
 * Interface or PNA configuration object graph. Missing required values and malformed values raise
 * ConfigurationException. The two entry points create the configuration with the raw dictionary
 * attached, then run a fixed sequence of section builders. Each builder reads its own keys and
 * writes into one sub-object of that configuration, so an absent key usually leaves the
 * sub-object's own default in place. The builders share small parse helpers that trim, upper-case
 * and map text to typed values, and lookup helpers that upper-case the key before reading. Client
 * types are derived from the access methods only after the access-method section has been built.
 */
using com.obrotro.wi.config.auth;
using com.obrotro.wi.types;
using com.obrotro.wingmgmt.api.site;
using com.obrotro.wing.config;
using com.obrotro.wing.types;
using com.obrotro.wing.util;

namespace com.obrotro.wi.config
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

    using CommonStringsLocaliser = global::config.config.CommonStringsLocaliser;
	using Obrotro.DeliveryServices.CoreUtilities;


	/// <summary>
	/// Logic to parse the configuration of an instance of Web Interface.
	/// This class converts from the settings dictionary read from WI's configuration
	/// files into the configuration object model from package: com.obrotro.wing.config
	/// 
	/// Much of the parsing logic is similar to the approaches used in
	/// WIConfigurationModel.h in the C++ implementation of WI
	/// </summary>
    public static class ConfigurationParser
    {
        /// <summary>
        /// Method to create a configuration object from the settings file of Web Interface.
        /// Throws ConfigurationException if there is a failure to load the settings.
        /// </summary>
        public static WIConfiguration buildWIConfiguration(Dictionary<string, string> settings)
        {
            // A null dictionary is rejected before anything else, because every builder below
            // reads from settings without checking it for null.
            if (settings == null) throw new ConfigurationException(CommonStringsLocaliser.GetNullSettingsMessage());

            // The raw dictionary is kept on the configuration in addition to being parsed into the
            // typed sections below.
            var config = new WIConfiguration { Settings = settings };
            buildDiagnosticLoggerConfiguration(config.DiagnosticLoggerConfiguration, settings);
            buildWISettings(config, settings);
            buildGlobalConfiguration(config, settings);
            buildDMZRoutingPolicy(config.DMZRoutingPolicy, settings);
            buildClientProxyPolicy(config.ClientProxyPolicy, settings);
            buildAuthenticationConfiguration(config.AuthenticationConfiguration, settings);
            FarmConfigurationParser.buildFarmConfiguration(config, settings);
            buildClearTypeRemotingConfiguration(config.ClearTypeRemotingConfiguration, settings);
            buildAccountSelfServiceConfiguration(config.AccountSelfServiceConfiguration, settings);
            // The WI path passes its client deployment section. This lets the access-method
            // builder reset the enabled clients when both streaming and remote access are turned
            // on.
            buildAppAccessMethodConfiguration(config.AppAccessMethodConfiguration, config.ClientDeploymentConfiguration, settings);
            buildDesktopApplianceConfiguration(config.DesktopApplianceConfiguration, settings);
            // Must come after buildAppAccessMethodConfiguration, because the deprecated client
            // type list is derived from the access methods that call has just added.
            setGlobalConfigurationClientTypes(config.GlobalConfig, config.AppAccessMethodConfiguration.getAppAccessMethods());
            return config;
        }

        /// <summary>
        /// Builds the PNA variant from the same kind of dictionary. It differs from the WI path in
        /// three ways: it parses the change-password method first, it omits the WI settings,
        /// account self-service and desktop appliance sections, and it gives the access-method
        /// builder no client deployment section.
        /// </summary>
        public static PNAConfiguration buildPNAConfiguration(Dictionary<string, string> settings)
        {
            if (settings == null) throw new ConfigurationException(CommonStringsLocaliser.GetNullSettingsMessage());

            var config = new PNAConfiguration { Settings = settings };
            buildPNAChangePasswordMethodConfiguration(config, settings);
            buildDiagnosticLoggerConfiguration(config.DiagnosticLoggerConfiguration, settings);
            buildGlobalConfiguration(config, settings);
            FarmConfigurationParser.buildFarmConfiguration(config, settings);
            buildClearTypeRemotingConfiguration(config.ClearTypeRemotingConfiguration, settings);
            buildDMZRoutingPolicy(config.DMZRoutingPolicy, settings);
            buildClientProxyPolicy(config.ClientProxyPolicy, settings);
            buildAuthenticationConfiguration(config.AuthenticationConfiguration, settings);
            // Passing null for the client deployment skips the step that rewrites the enabled
            // client list when streaming and remote are both on.
            buildAppAccessMethodConfiguration(config.AppAccessMethodConfiguration, null, settings);
            setGlobalConfigurationClientTypes(config.GlobalConfig, config.AppAccessMethodConfiguration.getAppAccessMethods());
            return config;
        }

        /// <summary>
        /// Fills the desktop appliance section. Each flag is set only when its key is present, so
        /// an absent key leaves the DACConfiguration default untouched.
        /// </summary>
        public static void buildDesktopApplianceConfiguration(DACConfiguration dacConfig, Dictionary<string, string> settings)
        {
            // Desktop Appliance Configuration
            var multiDesktopSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_ApplianceMultiDesktop.ToUpper());
            if (multiDesktopSetting != null)
                dacConfig.setMultipleDesktopChoice(parseOnOff(multiDesktopSetting));

            // Both appliance flags go through the plain parseOnOff. An invalid value therefore
            // gives the generic on/off message, which does not name the key.
            var smartCardSsoSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_ApplianceEmbeddedSmartCardSSO.ToUpper());
            if (smartCardSsoSetting != null)
                dacConfig.setEmbeddedSmartCardSSO(parseOnOff(smartCardSsoSetting));

            // The smart card PIN timeout must parse as an int greater than zero. For example, 0 or
            // -5 fail the IsGreaterThanZero constraint and raise the invalid-timeout message.
            ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_ApplianceEmbeddedSmartCardSSOPinTimeout,
                dacConfig.setEmbeddedSmartCardSSOPinTimeout,
                _ => CommonStringsLocaliser.GetInvalidEmbeddedSmartCardSSOPinTimeoutMessage(),
                IsGreaterThanZero);
        }

        /// <summary>
        /// Process the following keys:
        /// 
        /// AddressResolutionType, RequestICAClientSecureChannel, IgnoreClientProvidedClientAddress,
        /// PooledSockets, ServerCommunicationAttempts, CommunicationTimeout, ConnectionTimeout,
        /// MultiFarmAuthenticationMode, SuppressDuplicateResources, RequireLaunchReference,
        /// AdvanceRadeRequestValidation
        /// </summary>
        public static void buildGlobalConfiguration(Configuration config, Dictionary<string, string> settings)
        {
            // Every value below lands on the shared GlobalConfig of whichever configuration was
            // passed, whether WI or PNA. Each value is written only when its key is present, apart
            // from the icon sizes, which are always written.
            var cfg = config.GlobalConfig;

            var addressResolutionSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AddressResolutionType.ToUpper());
            if (addressResolutionSetting != null)
                cfg.MPSAddressResolutionType = parseAddressResolutionType(addressResolutionSetting);

            // RequestICAClientSecureChannel accepts only SSL-AnyCiphers, TLS-GovCiphers or
            // Detect-AnyCiphers, in any case; see parseSSLConnectionMode.
            var secureChannelSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_RequestICAClientSecureChannel.ToUpper());
            if (secureChannelSetting != null)
                cfg.RequestClientSSLMode = parseSSLConnectionMode(secureChannelSetting);
 
            // The key states the opposite of the property: IgnoreClientProvidedClientAddress=On
            // sets TrustClientSuppliedAddresses to false, and Off sets it to true.
            var ignoreClientSuppliedAddressSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_IgnoreClientProvidedClientAddress.ToUpper());
            if (ignoreClientSuppliedAddressSetting != null)
                cfg.TrustClientSuppliedAddresses = !parseOnOff(ignoreClientSuppliedAddressSetting);

            var pooledSocketsSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_PooledSockets.ToUpper());
            if (pooledSocketsSetting != null)
                cfg.SocketPooling = parseOnOff(pooledSocketsSetting);

            // The attempt count must be greater than zero, so 0 is rejected even though it parses
            // as an int.
            ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_ServerCommunicationAttempts,
                commAttempts => { cfg.RequestLimitCount = commAttempts; },
                _ => CommonStringsLocaliser.GetInvalidServerCommunicationAttemptsMessage(),
                IsGreaterThanZero);

            // Timeouts are configured in seconds and stored in milliseconds, so 30 becomes 30000.
            // Unlike the attempt count, no range constraint is passed here.
            ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_CommunicationTimeout, 
                delegate(int commTimeout) { cfg.NetworkTimeoutMillis = commTimeout * 1000; },
                _ => CommonStringsLocaliser.GetInvalidTimeoutMessage());

            ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_ConnectionTimeout,
                delegate(int connTimeout) { cfg.NetworkConnectTimeoutMillis = connTimeout * 1000; },
                _ => CommonStringsLocaliser.GetInvalidTimeoutMessage());

            var authModeSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_MultiFarmAuthenticationMode.ToUpper());
            if (authModeSetting != null)
                cfg.MultiFarmAuthenticationMode = parseAuthModeOption(authModeSetting);

            var suppressDupResourcesSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_SuppressDuplicateResources.ToUpper());
            if (suppressDupResourcesSetting != null)
                cfg.SuppressDuplicateResources = parseOnOff(suppressDupResourcesSetting);

            var overlayAutologonSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_OverlayAutologonCredsWithTicket.ToUpper());
            if (overlayAutologonSetting != null)
                cfg.OverlayAutologonCredsWithTicket = parseOnOff(overlayAutologonSetting);

            // GetSettingAsString does the same upper-cased lookup as the GetOrDefault calls around
            // it.
            var requireLaunchReferenceSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_RequireLaunchReference);
            if (requireLaunchReferenceSetting != null)
                cfg.RequireLaunchReference = parseOnOff(requireLaunchReferenceSetting);

            var overrideIcaClientnameSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_OverrideIcaClientname.ToUpper());
            if (overrideIcaClientnameSetting != null)
                cfg.OverrideIcaClientname = parseOnOff(overrideIcaClientnameSetting);

            var isNoLoadBiasSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_SetNoLoadBiasFlag.ToUpper());
            // Passing the key name selects the error message that names the offending key when the
            // value is neither On nor Off.
            if (isNoLoadBiasSetting != null)
                cfg.IsNoLoadBias = parseOnOff(isNoLoadBiasSetting, ConfigurationKeys.ConfKey_SetNoLoadBiasFlag);

            // ShowDesktopViewer = BOOL
            var showDesktopViewerSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_ShowDesktopViewer.ToUpper());
            if (showDesktopViewerSetting != null)
                cfg.ShowDesktopViewer = parseOnOff(showDesktopViewerSetting, ConfigurationKeys.ConfKey_ShowDesktopViewer);



            // now create the HighColorIcons config
            var hiColorsSetting = new HighColorIcons();
            // A comma-separated list such as "16,32" adds each size in order.
            // parseHighColorIconSize accepts only None, 16, 32 or 48, in any case and with
            // surrounding spaces, and raises ConfigurationException for anything else.
            var unparsedColors = settings.GetOrDefault(ConfigurationKeys.ConfKey_RequestedHighColorIcons.ToUpper());
            if (unparsedColors != null)
            {
                try
                {
                    var sizes = unparsedColors.Split(',');
                    foreach (var size in sizes)
                        hiColorsSetting.addIconSize(parseHighColorIconSize(size));
                }
                catch (InvalidOperationException)
                {
                    // An InvalidOperationException or ArgumentException thrown while adding sizes
                    // is rewrapped with a message that quotes the whole original list, not only
                    // the bad entry.
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidHighColorIconSizeMessage(unparsedColors));
                }
                catch (ArgumentException)
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidHighColorIconSizeMessage(unparsedColors));
                }
            }
            else
            {
                // Without the key, the defaults depend on the runtime type of the configuration:
                // PNA gets 16, 32 and 48, while any other configuration gets 32 then 16.
                if (config is PNAConfiguration)
                {
                    hiColorsSetting.addIconSize(HighColorIcons.SIZE_16);
                    hiColorsSetting.addIconSize(HighColorIcons.SIZE_32);
                    hiColorsSetting.addIconSize(HighColorIcons.SIZE_48);
                }
                else
                {
                    hiColorsSetting.addIconSize(HighColorIcons.SIZE_32);
                    hiColorsSetting.addIconSize(HighColorIcons.SIZE_16);
                }
            }
            // The icon size object is always assigned, whether it came from the setting or from
            // the type-based defaults.
            cfg.RequestedHighColorIconSizes = hiColorsSetting;

            // AdvancedRadeRequestValidation is set only when present; otherwise the GlobalConfig
            // keeps its own default.
            var advancedRadeRequestValidationSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AdvancedRadeRequestValidation.ToUpper());
            if(advancedRadeRequestValidationSetting != null)
                cfg.AdvancedRadeRequestValidation = parseOnOff(advancedRadeRequestValidationSetting);

        }

        // Process the configuration keys:
        // 
        // AllowDynamicGateways, AlternateAddressControl, ClientAddressMap, ServerAddressMap
        //
        // Initializes and sets the following from the given config data
        // consulted, otherwise the defaults are used.
        // 
        // ConnectionRoutingPolicy.AllowDynamicGateways
        // ConnectionRoutingPolicy.Default + ConnectionRoutingPolicy.Rules[]
        public static void buildDMZRoutingPolicy(ConnectionRoutingPolicy crp, Dictionary<string, string> settings)
        {
            // AllowDynamicGateways defaults to false when absent. The same value is handed to
            // every Secure Gateway route built from the address map below.
            bool allowDynamicGateways = GetOnOffSetting(settings, ConfigurationKeys.ConfKey_AllowDynamicGateways, false);
            crp.AllowDynamicGateways = allowDynamicGateways;           

            var alternateAddrCtrlSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AlternateAddressControl.ToUpper());
            // AlternateAddressControl absent or Off, in any case, gives a default route using the
            // normal address. On uses the alternate address for every connection. Mapped defers to
            // ClientAddressMap, and any other value raises.
            if (alternateAddrCtrlSetting == null || Strings.EqualsIgnoreCase(BooleanOffValue, alternateAddrCtrlSetting))
            {
                crp.Default = new SimpleConnectionRoute { UseAlternateAddress = false };
            }
            else if (Strings.EqualsIgnoreCase(BooleanOnValue, alternateAddrCtrlSetting))
            {
                crp.Default = new SimpleConnectionRoute { UseAlternateAddress = true };
            }
            else if (Strings.EqualsIgnoreCase("MAPPED", alternateAddrCtrlSetting))
            {
                // In Mapped mode with no ClientAddressMap, the method returns at this point
                // without setting a default route or adding any rules.
                var clientAddrMapSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_ClientAddressMap.ToUpper());
                if (clientAddrMapSetting == null)
                    return;
                // The map is a flat list of address,route pairs. For example,
                // "net1/mask1,Alternate,*,Normal" has four tokens forming two pairs. An odd token
                // count cannot form pairs and is rejected before any rule is added.
                var clientAddrMap = clientAddrMapSetting.Split(',');

                // use lists so we can assert that we don't have an odd number of items
                if ((clientAddrMap.Length % 2) != 0)
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetClientAddressMapErrorMessage());
                }

                for (int i = 0; i < clientAddrMap.Length; i += 2)
                {
                    string addr = clientAddrMap[i].Trim();
                    // Route tokens are upper-cased and trimmed, so the comparisons below match
                    // route names in any case.
                    string route = clientAddrMap[i + 1].ToUpper().Trim();

                    ConnectionRoute connRoute;

                    if (route.Equals("NORMAL"))
                        connRoute = new SimpleConnectionRoute { UseAlternateAddress = false };
                    else if (route.Equals("ALTERNATE"))
                        connRoute = new SimpleConnectionRoute { UseAlternateAddress = true };
                    else if (route.Equals("TRANSLATED"))
                    {
                        // A TRANSLATED route requires ServerAddressMap. Each TRANSLATED pair
                        // parses that key again into its own translation map instance.
                        var serverAddrMapSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_ServerAddressMap.ToUpper());
                        if (serverAddrMapSetting == null)
                            throw new ConfigurationException(CommonStringsLocaliser.GetNoServerAddressMapMessage());

                        connRoute = parseAddressTranslationMap(serverAddrMapSetting);
                    }
                    else if (route.StartsWith("SG"))
                    {
                        // Any token beginning with SG, such as SGPRIVATE, SGALTERNATE or
                        // SGTRANSLATED, builds a Secure Gateway route; buildSGRoute picks the
                        // inner route from the full token.
                        connRoute = buildSGRoute(settings, route, allowDynamicGateways);
                    }
                    else
                    {
                        throw new ConfigurationException(CommonStringsLocaliser.GetUnrecognizedConnRouteMessage());
                    }

                    // An address of * replaces the default route, so a later * pair overwrites the
                    // route from an earlier one.
                    if (addr == "*")
                        crp.Default = connRoute;
                    else
                    {
                        // Any other address must be in address/mask form. It becomes a rule
                        // appended in map order, so rule order follows the order of pairs in the
                        // setting.
                        var address = parseAddressCondition(addr);
                        if (address == null)
                            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidSubnetMessage());

                        var cRouteRule = new ConnectionRoutingRule { Condition = address, Result = connRoute };
                        crp.AppendRule(cRouteRule);
                    }
                }
            }
            else
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidAlternateAddressMessage(alternateAddrCtrlSetting));
        }

        /// <summary>
        /// Reads ClientProxy as network,type,address triplets into the proxy policy. When the key
        /// is absent, the policy is left exactly as passed in.
        /// </summary>
        public static void buildClientProxyPolicy(ClientProxyPolicy cpp, Dictionary<string, string> settings)
        {
            var clientProxySetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_ClientProxy.ToUpper());
            if (clientProxySetting == null)
                return;

            var clientProxyMap = clientProxySetting.Split(',');
            // The token count must be a multiple of three. "*,Secure,host:8080" is one valid
            // triplet, while a list of five tokens is rejected before any rule is added.
            if (clientProxyMap.Length%3 != 0)
                throw new ConfigurationException(CommonStringsLocaliser.GetClientProxyMapErrorMessage());

            // the proxy map is in set of 3 tokens
            // network/ip address or * for default
            // proxy type
            // address of proxy server
            for (int i = 0; i < clientProxyMap.Length; i += 3)
            {
                string network = clientProxyMap[i].Trim();
                // parseProxyType maps Secure to HTTPS and otherwise defers to ProxyType.FromString
                // on the trimmed token.
                ProxyType type = parseProxyType(clientProxyMap[i + 1]);
                string address = clientProxyMap[i + 2].Trim();

                ProxySpecification spec;

                // Only SOCKS and HTTPS proxies need a server address, and the - placeholder is
                // rejected for them. Every other type builds a simple specification and ignores
                // the third token.
                if (type == ProxyType.SOCKS || type == ProxyType.HTTPS)
                {
                    if (address == "-")
                        throw new ConfigurationException(CommonStringsLocaliser.GetNoProxyAddressMessage());
                    
                    // The address uses parseServiceAddress rules, so host:8080 gives host "host"
                    // with port 8080, and a bare host gives no port.
                    var serviceAddr = parseServiceAddress(address);
                    spec = new DirectProxySpecification(type, serviceAddr);
                }
                else
                {
                    spec = new SimpleProxySpecification(type);
                }

                // A network of * sets the default proxy. Any other network must be an address/mask
                // condition and adds a rule in list order.
                if (network == "*")
                {
                    cpp.Default = spec;
                }
                else
                {
                    var condition = parseAddressCondition(network);
                    var proxyRule = new ClientProxyRule(condition, spec);
                    cpp.Rules.Add(proxyRule);
                }
            }
        }

        public static void buildClearTypeRemotingConfiguration(ClearTypeRemotingConfiguration ctrConfig,
            Dictionary<string, string> settings)
        {
            // ClearType remoting is changed only when AllowFontSmoothing is present; otherwise the
            // section's own default stays.
            var fontSmoothingSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AllowFontSmoothing.ToUpper());
            if (fontSmoothingSetting != null)
                ctrConfig.AllowClearTypeRemoting = parseOnOff(fontSmoothingSetting);
        }

        /// <summary>
        /// Used only on the PNA path. When present, PNAChangePasswordMethod is mapped through
        /// PNAChangePasswordMethod.fromString, and an unknown name raises.
        /// </summary>
        private static void buildPNAChangePasswordMethodConfiguration(PNAConfiguration config, Dictionary<string, string> settings)
        {
            var changePasswordMethodSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_PNAChangePasswordMethod.ToUpper());
            if (changePasswordMethodSetting != null)
                config.ChangePasswordMethod = parsePNAChangePasswordMethod(changePasswordMethodSetting);
        }

        /// <summary>
        /// Chooses the authentication point type from AuthenticationPoint. Only ACCESS_GATEWAY,
        /// ADFS and WEB_INTERFACE read further keys, while THIRD_PARTY and WEB_SERVER need none. A
        /// value matching none of the five raises an error that quotes the raw setting.
        /// </summary>
        public static AuthPoint buildAuthenticationPoint(Dictionary<string, string> settings)
        {
            var authPointSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AuthenticationPoint);
            var authPointType = AuthPointType.fromString(authPointSetting);

            AuthPoint authPoint;
            if (AuthPointType.ACCESS_GATEWAY.Equals(authPointType)) {
                authPoint = buildAgAuthPoint(settings);
            } else if (AuthPointType.ADFS.Equals(authPointType)) {
                authPoint = buildAdfsAuthPoint(settings);
            } else if (AuthPointType.THIRD_PARTY.Equals(authPointType)) {
                authPoint = new ThirdPartyAuthPoint();
            } else if (AuthPointType.WEB_INTERFACE.Equals(authPointType)) {
                authPoint = buildWiAuthPoint(settings);
            } else if (AuthPointType.WEB_SERVER.Equals(authPointType)) {
                authPoint = new WebServerAuthPoint();
            } else {
                throw new ConfigurationException(CommonStringsLocaliser.GetUnknownAuthPointMessage(authPointSetting));
            }

            return authPoint;
        }

        private static AuthPoint buildWiAuthPoint(Dictionary<string, string> settings)
        {
            // A Web Interface auth point wraps the full set of authentication methods built from
            // AuthenticationMethods and the related keys.
            IEnumerable<AuthMethod> authenticationMethods = buildAuthenticationMethods(settings);

            return new WIAuthPoint(authenticationMethods);
        }

        private static AuthPoint buildAdfsAuthPoint(Dictionary<string, string> settings)
        {
            // LogoffFederationService defaults to false when absent. The && short-circuits, so
            // parseOnOff is never called with null here.
            var isLogoffFederationServiceSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_LogoffFederationService.ToUpper());
            var isLogoffFederationService =
                isLogoffFederationServiceSetting != null &&
                parseOnOff(isLogoffFederationServiceSetting, ConfigurationKeys.ConfKey_LogoffFederationService);

            ADFSAuthPoint adfsAuthPoint = new ADFSAuthPoint(isLogoffFederationService);

            return adfsAuthPoint;
        }

        private static AuthPoint buildAgAuthPoint(Dictionary<string, string> settings)
        {
            bool promptPasswords = false;
            var promptPasswordSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AGEPromptPassword.ToUpper());
            if (promptPasswordSetting != null)
                promptPasswords = parseOnOff(promptPasswordSetting, ConfigurationKeys.ConfKey_AGEPromptPassword);

            // access method is mandatory; but check the service address; so we don't propagate a formatted service address exception
            var webServiceURLSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AGEWebServiceURL.ToUpper());
            // A missing, empty or blank URL is rejected here, before the format check, so the
            // error says the URL is missing rather than malformed.
            if(Strings.IsEmptyOrWhitespace(webServiceURLSetting))
                throw new ConfigurationException(CommonStringsLocaliser.GetNoAgeWebServiceUrlMessage());
            // The URL must be absolute and use the http, https or ssl scheme; the scheme
            // comparison ignores case.
            if(!IsWellFormedAbsoluteUrl(webServiceURLSetting, Uri.UriSchemeHttp, Uri.UriSchemeHttps, "ssl"))
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidAGEWebServiceUrlMessage(webServiceURLSetting));

            // EXPLICIT is the default gateway method. A present but unrecognised name makes
            // fromString return null, which raises an error that quotes the setting.
            var agAccessMethod = AGAuthenticationMethod.EXPLICIT;
            var agAccessMethodSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AGAuthenticationMethod.ToUpper());
            if (agAccessMethodSetting != null)
            {
                agAccessMethod = AGAuthenticationMethod.fromString(agAccessMethodSetting);
                if (agAccessMethod == null)
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidAGAuthMethodMessage(agAccessMethodSetting));
            }

            // The password change policy defaults to NEVER when AllowUserPasswordChange is absent;
            // otherwise parseAllowChangePassword accepts only Always, Expired-Only or Never.
            var allowChangePassword = AllowChangePassword.NEVER;
            var allowChangePasswordSetting = settings
                .GetOrDefault(ConfigurationKeys.ConfKey_AllowUserPasswordChange.ToUpper());
            if (allowChangePasswordSetting != null)
                allowChangePassword = parseAllowChangePassword(allowChangePasswordSetting);

            var showPasswordExpiryWarningSetting = settings
                .GetOrDefault(ConfigurationKeys.ConfKey_ShowPasswordExpiryWarning.ToUpper());
            var passwordExpiryWarningPeriodSetting = settings
                .GetOrDefault(ConfigurationKeys.ConfKey_PasswordExpiryWarningPeriod.ToUpper());
            // The two expiry-warning values are passed through raw, nulls included. Interpreting
            // them is left to PasswordExpiryWarningPolicy.
            var passwordExpiryWarnPolicy = new PasswordExpiryWarningPolicy(showPasswordExpiryWarningSetting,
                                                                           passwordExpiryWarningPeriodSetting);
            var authPoint = new AGAuthPoint(promptPasswords, webServiceURLSetting, agAccessMethod,
                                            allowChangePassword, passwordExpiryWarnPolicy);
            return authPoint;
        }

        /// <summary>
        /// Builds one AuthMethod per entry in AuthenticationMethods. Two-factor, Kerberos, domain
        /// restriction, credential format, login domains and UPN suffixes are read once before the
        /// loop and applied to each method. Any unrecognised entry raises ConfigurationException
        /// and no set is returned.
        /// </summary>
        private static IEnumerable<AuthMethod> buildAuthenticationMethods(Dictionary<string, string> settings)
        {
            var authenticationMethods = new HashSet<AuthMethod>();
            // Two-factor is resolved before the loop because the explicit branch inspects it. It
            // is null when AdditionalExplicitAuthentication is absent, blank or None.
            TwoFactorAuthMethod twoFactor = buildTwoFactor(settings);

            bool enableKerberos = false;
            var enableKerberosSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_EnableKerberosToMPS.ToUpper());
            if (enableKerberosSetting != null)
                enableKerberos = parseOnOff(enableKerberosSetting);

            bool restrictDomains = false;
            var restrictDomainSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_RestrictDomains.ToUpper());
            if (restrictDomainSetting != null)
                restrictDomains = parseOnOff(restrictDomainSetting);

            // The credential format defaults to ALL. A present value goes through
            // parseCredentialFormat, which raises on unknown names.
            CredentialFormat credentialFormat = CredentialFormat.ALL;
            var credentialFormatSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_CredentialFormat.ToUpper());
            if (credentialFormatSetting != null)
                credentialFormat = parseCredentialFormat(credentialFormatSetting);

            var loginDomainsSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_LoginDomains.ToUpper());
            // parseStringList turns an absent key into an empty list, so the setters below never
            // receive null lists.
            List<string> loginDomains = parseStringList(loginDomainsSetting);

            var upnSuffixesSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_UPNSuffixes.ToUpper());
            var upnSuffixes = parseStringList(upnSuffixesSetting);

            string[] authenticationTypes = validateAuthMethods(settings);

            // Entries are trimmed, so "Explicit, Certificate" matches two types. An empty entry,
            // such as one left by a trailing comma, matches nothing and raises.
            foreach (string authTypeString in authenticationTypes.Select(a => a.Trim()))
            {
                AuthMethod authenticationMethod;
                if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_Explicit, authTypeString))
                {
                    authenticationMethod = parseExplicitAuth(settings);
                    // With SecurID password integration, the explicit method must use the default
                    // login type, so NDS raises. A password policy of ALWAYS is narrowed to
                    // EXPIRED_ONLY, while NEVER and EXPIRED_ONLY stay as they were.
                    if (twoFactor is SecurIDAuth && ((SecurIDAuth) twoFactor).getUsePasswordIntegration())
                    {
                        if (authenticationMethod is ExplicitNDSAuth)
                            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidPasswordIntegrationMessage());

                        // parseExplicitAuth returns either the NDS or the UDP type, so once NDS
                        // has been ruled out this cast holds.
                        var udpAuth = (ExplicitUDPAuth) authenticationMethod;
                        if (AllowChangePassword.ALWAYS.Equals(udpAuth.getPasswordChangePolicy()))
                            udpAuth.setPasswordChangePolicy(AllowChangePassword.EXPIRED_ONLY);
                    }
                }
                else if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_Anonymous, authTypeString))
                {
                    authenticationMethod = new AnonymousAuth();
                    authenticationMethod.setAuthToICAServer(IcaAuthType.ANONYMOUS);
                }
                else if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_CertificateSingleSignOn, authTypeString))
                {
                    // Certificate single sign-on and plain single sign-on both create
                    // IntegratedAuth. Only this branch also sets a WI auth type; the two differ in
                    // the ICA server auth type they use.
                    authenticationMethod = new IntegratedAuth();
                    authenticationMethod.setAuthToICAServer(IcaAuthType.SMARTCARD_PASSTHROUGH);
                    authenticationMethod.setWIAuthType(WIAuthType.CERTIFICATE_SINGLE_SIGN_ON);
                }
                else if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_Certificate, authTypeString))
                {
                    authenticationMethod = new SmartCardAuth();
                    authenticationMethod.setAuthToICAServer(IcaAuthType.SMARTCARD);
                }
                else if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_SingleSignOn, authTypeString))
                {
                    authenticationMethod = new IntegratedAuth();
                    // Kerberos pass-through is chosen only when EnableKerberosToMPS is On;
                    // otherwise plain pass-through is used.
                    authenticationMethod.setAuthToICAServer(enableKerberos
                                                                ? IcaAuthType.KERBEROS_PASSTHROUGH
                                                                : IcaAuthType.PASSTHROUGH);
                }
                else
                {
                    throw new ConfigurationException(CommonStringsLocaliser.GetUnrecognizedAuthMethodMessage(authTypeString));
                }

                // Every method gets the same two-factor object, which may be null.
                authenticationMethod.setTwoFactorAuth(twoFactor);
                // NDS and anonymous methods are skipped here and keep their own defaults for
                // domains, UPN suffixes and credential format.
                if (!(authenticationMethod is ExplicitNDSAuth) && !(authenticationMethod is AnonymousAuth))
                {
                    authenticationMethod.setDomainsRestricted(restrictDomains);
                    authenticationMethod.setDomains(loginDomains);
                    authenticationMethod.setUPNSuffixes(upnSuffixes);
                    authenticationMethod.setCredentialFormat(credentialFormat);
                }

                // When domains are restricted, the UDP method's domain selection list is filtered
                // through its isValidDomain check. This runs after setDomains has stored the login
                // domains on the same object.
                if (restrictDomains && authenticationMethod is ExplicitUDPAuth)
                {
                    var udpAuthenticationMethod = (ExplicitUDPAuth) authenticationMethod;
                    var domainSelection =
                        udpAuthenticationMethod.getDomainSelection().Where(udpAuthenticationMethod.isValidDomain).ToList();
                    udpAuthenticationMethod.setDomainSelection(domainSelection);
                }

                // Methods are collected in a HashSet, so methods that are equal under AuthMethod's
                // own equality appear once.
                authenticationMethods.Add(authenticationMethod);
            }

            return authenticationMethods;
        }
        /////////////////////////////////////////////////////////////////////////
        // end of Authentication Section Properties
        /////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Authentication Method is used throughout the AA process. It determines the authentication type as used by the AA
        /// class, but it also carries properties for user home page customization and single sign-on. This method processes
        /// the settings for the following keys:
        /// 
        /// LoginType, AuthenticationMethods, CredentialFormat, LoginDomains, UPNSuffixes, RestrictDomains, EnableKerberosToMPS,
        /// NDSTreeName, PreferredContext, NDSContextLookupServers, NDSContextLookupLoadbalancing
        /// 
        /// As a result of processing these keys any relevant values in the AAConfigure class are set
        /// 
        /// AAConfigure.getAuthenticationMethod()
        /// AAConfigure.isDomainsRestricted()
        /// AAConfigure.getCredentialFormat()
        /// AAConfigure.getTreeName()
        /// AAConfigure.getContextList()
        /// AAConfigure.getLookupServers()
        /// AAConfigure.useLoadBalancing()
        /// </summary>
        public static void buildAuthenticationConfiguration(AuthenticationConfiguration cfg, Dictionary<string, string> settings)
        {
            // AutoLoginDefault and AllowCustomizeAutoLogin both default to true when their keys
            // are absent, and are always written to the section.
            var autoLoginDefaultSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AutoLoginDefault);
            var autoLoginDefault = true;
            if (autoLoginDefaultSetting != null)
                autoLoginDefault = parseOnOff(autoLoginDefaultSetting);
            cfg.setAutoLoginDefault(autoLoginDefault);

            var allowCustomizeAutoLoginSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowCustomizeAutoLogin);
            var allowCustomizeAutoLogin = true;
            if (allowCustomizeAutoLoginSetting != null)
                allowCustomizeAutoLogin = parseOnOff(allowCustomizeAutoLoginSetting);
            cfg.setAllowCustomizeAutoLogin(allowCustomizeAutoLogin);

            var hideAccountLockedDisabledSetting = GetSettingAsString(
                settings, ConfigurationKeys.ConfKey_HideAccountLockedDisabledErrors);
            // HideAccountLockedDisabledErrors is written only when present; an invalid value
            // raises an error that names the key.
            if(hideAccountLockedDisabledSetting != null)
                cfg.setHideAccountLockedDisabledErrors(
                    parseOnOff(hideAccountLockedDisabledSetting, ConfigurationKeys.ConfKey_HideAccountLockedDisabledErrors));

            // The auth point is built last and can raise for an unknown type or for missing
            // gateway or tree settings, after the flags above are already set.
            var authPoint = buildAuthenticationPoint(settings);
            cfg.setAuthPoint(authPoint);
        }

        /// <summary>
        /// Upper-cases the key before the lookup, matching the key form used by every other read in
        /// this class.
        /// </summary>
        private static string GetSettingAsString(Dictionary<string, string> settings, string name)
        {
            var settingsKey = name.ToUpper();
            var value = settings.GetOrDefault(settingsKey);
            return value;
        }

        /// <summary>
        /// Returns the comma-split AuthenticationMethods entries without trimming them; the caller
        /// trims and validates each entry.
        /// </summary>
        private static string[] validateAuthMethods(Dictionary<string, string> settings)
        {
            var value = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AuthenticationMethods);

            // Access Gateway used to allow this value to be null as it would not use any explicit auth. We
            // create an explicit auth type for it to maintain backwards compatibility.
            if (string.IsNullOrEmpty(value))
            {
                // A null or empty value becomes the single entry EXPLICIT, so there is always at
                // least one entry to process.
                value = "EXPLICIT";
            }

            var authenticationTypes = value.Split(',');
            return authenticationTypes;
        }

        /// <summary>
        /// A null input raises a message showing &lt;null&gt;. An unknown name, detected when
        /// fromString returns null, raises a message quoting the input.
        /// </summary>
        public static CredentialFormat parseCredentialFormat(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidCredentialFormatMessage("<null>"));

            var format = CredentialFormat.fromString(str);
            if (format == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidCredentialFormatMessage(str));

            return format;
        }

        /// <summary>
        /// Process the configuration keys:
        /// 
        /// DuplicateLogInterval, DuplicateLogLimit
        /// 
        /// Returns a configuration object with values read from the
        /// configuration dictionary, uses defaults when configuration
        /// values are missing from dictionary.
        /// </summary>
        public static void buildDiagnosticLoggerConfiguration(DiagnosticLoggerConfiguration cfg, Dictionary<string, string> settings)
        {
            // Both values must be non-negative, which keeps the uint casts from wrapping, so an
            // interval of 60 is stored as 60.
            ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_DuplicateLogInterval,
                interval => { cfg.DuplicateLogInterval = (uint)interval; },
                _ => CommonStringsLocaliser.GetInvalidLogIntervalFormatMessage(),
                IsNonNegative);

            ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_DuplicateLogLimit,
                logLimit => { cfg.DuplicateLogLimit = (uint)logLimit; },
                _ => CommonStringsLocaliser.GetInvalidLogLimitMessage(),
                IsNonNegative);
        }

        /// <summary>
        /// Process the configuration keys:
        /// 
        /// AccountSelfServiceUrl
        /// AllowUserAccountUnlock
        /// AllowUserPasswordReset
        /// </summary>
        public static void buildAccountSelfServiceConfiguration(AccountSelfServiceConfiguration cfg,
            Dictionary<string, string> settings)
        {
            // All three keys are read up front; the URL is used only if one of the two features
            // turns out to be enabled.
            var urlSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AccountSelfServiceUrl);
            var allowAccountUnlockSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowUserAccountUnlock);
            var allowPasswordResetSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowUserPasswordReset);

            // Both features default to off when their keys are absent.
            var allowAccountUnlock = false;
            var allowPasswordReset = false;

            if (allowAccountUnlockSetting != null)
                allowAccountUnlock = parseOnOff(allowAccountUnlockSetting);

            if (allowPasswordResetSetting != null)
                allowPasswordReset = parseOnOff(allowPasswordResetSetting);

            // The URL is required and checked only when at least one self-service feature is on,
            // and it must then be an absolute http or https URL.
            if (allowAccountUnlock || allowPasswordReset)
            {
                if (urlSetting == null)
                    throw new ConfigurationException(CommonStringsLocaliser.GetNoSelfServiceUrlMessage());

                if (!IsWellFormedAbsoluteUrl(urlSetting, Uri.UriSchemeHttp, Uri.UriSchemeHttps))
                    throw new ConfigurationException(
                        CommonStringsLocaliser.GetInvalidSelfServiceUrlMessage(urlSetting));
            }
            else
            {
                // With both features off, any configured URL is dropped, so the stored base URL is
                // null.
                urlSetting = null;
            }

            cfg.setAllowAccountUnlock(allowAccountUnlock);
            cfg.setAllowPasswordReset(allowPasswordReset);
            cfg.setServiceBaseURL(urlSetting);
        }

        /// <summary>
        /// Since configuration of Web Interface settings were not covered by Windows
        /// approach, this method is consolidating all key processing except      
        /// 
        /// AccountSelfServiceUrl, AllowUserAccountUnlock, AllowUserPasswordReset
        /// </summary>
        public static void buildWISettings(WIConfiguration cfg, Dictionary<string, string> settings)
        {
            // AllowCustomizeSettings = BOOL
            var allowCustSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AllowCustomizeSettings.ToUpper());
            // Each WI flag below is written only when its key is present. An absent key leaves the
            // WIConfiguration default, and an invalid value raises through parseOnOff.
            if (allowCustSetting != null)
                cfg.AllowCustomizeSettings = parseOnOff(allowCustSetting);

            // KioskMode = BOOL
            var kioskModeSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_KioskMode.ToUpper());
            if (kioskModeSetting != null)
                cfg.KioskMode = parseOnOff(kioskModeSetting);

            // EnablePassthroughURLs = BOOL
            var enablePassthroughURLsSetting =
                settings.GetOrDefault(ConfigurationKeys.ConfKey_EnablePassthroughURLs.ToUpper());
            if (enablePassthroughURLsSetting != null)
                cfg.EnablePassthroughURLs = parseOnOff(enablePassthroughURLsSetting);

            // MultiLaunchTimeout = INT
            ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_MultiLaunchTimeout,
                multiLaunchTimeout => { cfg.MultiLaunchTimeout = multiLaunchTimeout; },
                CommonStringsLocaliser.GetInvalidMultiLaunchTimeoutMessage);

            // WebSessionTimeout = INT
            var webSessionTimeoutSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_WebSessionTimeout.ToUpper());
            // WebSessionTimeout has no range check. Any failure from Int32.Parse, such as
            // non-numeric text or overflow, is rewrapped as ConfigurationException quoting the raw
            // value.
            if (webSessionTimeoutSetting != null)
            {
                try
                {
                    cfg.WebSessionTimeout = Int32.Parse(webSessionTimeoutSetting);
                }
                catch (Exception)
                {
                    throw new ConfigurationException(
                        CommonStringsLocaliser.GetInvalidWebSessionTimeoutMessage(webSessionTimeoutSetting));
                }
            }

            //AutoLaunchDesktop = BOOL
            var autoLaunchDesktopSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AutoLaunchDesktop.ToUpper());
            // AutoLaunchDesktop passes its key name, so an invalid value produces the error that
            // names the key.
            if (autoLaunchDesktopSetting != null)
                cfg.AutoLaunchDesktop = parseOnOff(autoLaunchDesktopSetting, ConfigurationKeys.ConfKey_AutoLaunchDesktop);

            //IcaFileSigningEnabled = BOOL
            var icaFileSigningEnabledSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_IcaFileSigning.ToUpper());
            // The thumbprint and hash-algorithm keys are read only when IcaFileSigning is present,
            // whether it is On or Off.
            if (icaFileSigningEnabledSetting != null)
            {
                cfg.IcaFileSigningEnabled = parseOnOff(icaFileSigningEnabledSetting, ConfigurationKeys.ConfKey_IcaFileSigning);

                //IcaFileThumbPrint
                var icaFileThumbprint = settings.GetOrDefault(ConfigurationKeys.ConfKey_IcaFileThumbPrint.ToUpper());
                if (icaFileThumbprint != null)
                {
                    cfg.IcaFileSigningThumbPrint = icaFileThumbprint;
                }
                else if (Strings.EqualsIgnoreCase(icaFileSigningEnabledSetting, "On"))
                {
                    // A missing thumbprint is an error only when the signing value equals On,
                    // ignoring case; with Off, the thumbprint is simply left unset.
                    throw new ConfigurationException(CommonStringsLocaliser.GetNoIcaFileSigningCertificateThumbprintMessage());
                }

                //IcaFileSigningHashAlgorithm
                var icaFileSigningHashAlgorithmSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_IFSHashAlgorithm.ToUpper());
                // The hash algorithm is parsed whenever IcaFileSigning exists, even when it is
                // Off. A null result from fromString raises an error that quotes the setting.
                var icaFileSigningHashAlgorithm = IcaFileSigningHashAlgorithm.fromString(icaFileSigningHashAlgorithmSetting);
                if (icaFileSigningHashAlgorithm != null)
                    cfg.IcaFileSigningHashAlgorithm = icaFileSigningHashAlgorithm;
                else
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidIcaFileSigningHashAlgorithmMessage(icaFileSigningHashAlgorithmSetting));
            }

            //AllowDisplayInFrames = BOOL
            var allowDisplayInFramesSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AllowDisplayInFrames.ToUpper());
            // AllowDisplayInFrames is set only when present, and an invalid value names the key in
            // its error.
            if (allowDisplayInFramesSetting != null)
                cfg.AllowDisplayInFrames = parseOnOff(allowDisplayInFramesSetting, ConfigurationKeys.ConfKey_AllowDisplayInFrames);
        }

        /// <summary>
        /// Constructs a connection route configuration for a Secure Gateway farm.
        /// 
        /// Process the configuration keys, which are qualified depending on route type:
        /// 
        /// "CSG_Server", "CSG_ServerPort",
        /// if routeType is "SGTRANSLATED":
        ///     InternalServerAddressMap
        /// if routeType is "CSGAlternate":
        ///     UseAlternateAddress = TRUE
        ///     
        /// "CSG_STA_URL", "CSG_BypassFailedSTADuration", "EnableSTALoadBalancing"
        /// </summary>
        /// <param name="routeType"> [in] the type of route. Possible values are "SGPRIVATE", "SGAlternate"
        ///                           and "SGTranslated"</param> 
        /// <returns>The constructed SGConnectionRoute</returns>
        public static SGConnectionRoute buildSGRoute(Dictionary<string, string> settings, string routeType,
            bool allowDynamicGateways)
        {
            // CSG_Server is required, and a value that trims to empty counts as missing.
            var server = GetTrimmedStringSetting(settings, ConfigurationKeys.ConfKey_CSG_Server);
            if(String.IsNullOrEmpty(server))
                throw new ConfigurationException(CommonStringsLocaliser.GetNoSGServerAndPortMessage());

            // GetIntSetting returns null when the port key is absent and raises only when the text
            // is not an integer.
            var port = GetIntSetting(settings, ConfigurationKeys.ConfKey_CSG_ServerPort,
                _ => CommonStringsLocaliser.GetInvalidSGPortMessage());

            // STA URLs come from numbered keys, the key name followed by 1, 2 and so on, read
            // until the first gap. The query is lazy: Count() runs the URL checks, and AddRange
            // enumerates and checks them again.
            var staURLs = GetMultipleSettingValues(settings, ConfigurationKeys.ConfKey_CSG_STA_URL)
                .Select(CleanStaUrlFromConfigFile);
            // At least one STA URL is required; a route with none raises before the group is
            // created.
            if (staURLs.Count() == 0)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoStaurlMessage());

            var stagroup = new STAGroup();
            stagroup.StaURLs.AddRange(staURLs);

            // STA load balancing defaults to off when EnableSTALoadBalancing is absent.
            stagroup.UseLoadBalancing = GetOnOffSetting(settings, ConfigurationKeys.ConfKey_EnableSTALoadBalancing, false);

            // The bypass duration is configured in whole minutes, so 10 becomes a ten-minute
            // TimeSpan. When the key is absent, the STAGroup keeps its own value.
            var bypassFailedSTALong = GetLongSetting(settings, ConfigurationKeys.ConfKey_BypassFailedSTADuration,
                CommonStringsLocaliser.GetInvalidBypassDurationMessage);
            if (bypassFailedSTALong.HasValue)
                stagroup.BypassDuration = TimeSpan.FromMinutes(bypassFailedSTALong.Value);

            var route = new SGConnectionRoute(server, port, stagroup);
            route.UseSessionReliability = GetOnOffSetting(settings, ConfigurationKeys.ConfKey_CSG_EnableSessionReliability, false);
            route.UseTwoTickets = GetOnOffSetting(settings, ConfigurationKeys.ConfKey_CSG_UseTwoTickets, false);

            // Two tickets depend on session reliability, so UseTwoTickets On with reliability Off
            // is rejected with an error naming both keys.
            if (route.UseTwoTickets && !route.UseSessionReliability) 
            {
                throw new ConfigurationException(
                    CommonStringsLocaliser.GetTwoTicketsMisconfiguredMessage(
                        ConfigurationKeys.ConfKey_CSG_UseTwoTickets, ConfigurationKeys.ConfKey_CSG_EnableSessionReliability));
            }

            // The token arrives upper-cased from the address map, but it is normalised again here
            // so that direct callers may pass any case.
            var routeTypeUpper = routeType.ToUpper().Trim();
            if (routeTypeUpper == "SGALTERNATE")
            {
                route.InternalRoute = new SimpleConnectionRoute { UseAlternateAddress = true };
            }
            else if (routeTypeUpper == "SGTRANSLATED")
            {
                // SGTRANSLATED needs InternalServerAddressMap, because parseAddressTranslationMap
                // raises when given null.
                var serverAddrMapSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_InternalServerAddressMap.ToUpper());
                route.InternalRoute = parseAddressTranslationMap(serverAddrMapSetting);
            }
            // else === routeTypeUpper == SGPRIVATE
            // we do not need to set anything as the default behavior of the
            // connection routing policy is to use the primary address

            return route;
        }

        // Trim the URL from the config file and verify that it is well-formed
        private static string CleanStaUrlFromConfigFile(string rawStaUrl)
        {
            // The trimmed URL is stored, while the error message quotes the raw, untrimmed value.
            var url = rawStaUrl.Trim();
            if (!IsWellFormedAbsoluteUrl(url, Uri.UriSchemeHttp, Uri.UriSchemeHttps))
            {
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidStaurlMessage(rawStaUrl));
            }
            return url;
        }

        /// <summary>
        /// 
        /// Process the configuration keys:
        /// 
        /// AppAccessMethod
        /// RADESessionURL
        /// 
        /// Also sets the value in the global configuration section for: EnabledAppAccessMethods
        /// 
        /// </summary>
        public static void buildAppAccessMethodConfiguration(AppAccessMethodConfiguration cfg,
            ClientDeploymentConfiguration clientDeploymentConfiguration, Dictionary<string, string> settings)
        {

            // app access methods is a new configuration item
            // that replaces the old rade allow/disallow pnserver and ica30 settings and the enable authenticated streaming
            // setting the following three rows are equivalent (in that they leave pnserver, ica30 and authstreaming all enabled)
            //              PNAllowed:False ICA30Allowed:True RADEAllow:False
            //              PNAllowed:False ICA30Allowed:True RADEAllow:True  AllowAuthStreaming:False
            //              PNAllowed:True  ICA30Allowed:True RADEAllow:False AllowAuthStreaming:False
            //                                      AppAccessMethod: REMOTE,STREAMING

            var appAccessMethodSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AppAccessMethod.ToUpper());
            // Without AppAccessMethod, only REMOTE is enabled. Otherwise each comma-separated
            // entry is trimmed and parsed, and any unknown name raises with the key name.
            if (appAccessMethodSetting == null)
                cfg.addAppAccessMethod(AppAccessMethod.REMOTE);
            else
                foreach (var method in appAccessMethodSetting.Split(','))
                    cfg.addAppAccessMethod(parseAppAccessMethod(method, ConfigurationKeys.ConfKey_AppAccessMethod));

            // Auto is the default session URL and is kept when the key is absent or contains only
            // whitespace.
            cfg.setRADESessionUrl("Auto");
            var radeSessionUrlSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_RADESessionURL.ToUpper());
            if (radeSessionUrlSetting != null)
            {
                radeSessionUrlSetting = radeSessionUrlSetting.Trim();
                if (radeSessionUrlSetting.Length != 0)
                {
                    // Any value other than Auto, in any case, must be an absolute URL; unlike the
                    // other URL checks, no scheme restriction is applied here.
                    if (!Strings.EqualsIgnoreCase("Auto", radeSessionUrlSetting) &&
                        !IsWellFormedAbsoluteUrl(radeSessionUrlSetting))
                        throw new ConfigurationException(CommonStringsLocaliser.GetInvalidRadeSessionUrlMessage());

                    cfg.setRADESessionUrl(radeSessionUrlSetting);
                }
            }

            // Only on the WI path, which has a non-null deployment, and only when both streaming
            // and remote are enabled, is the enabled client list replaced by LOCAL_ICA alone.
            if (clientDeploymentConfiguration != null &&
                cfg.isEnabledAppAccessMethod(AppAccessMethod.STREAMING) &&
                cfg.isEnabledAppAccessMethod(AppAccessMethod.REMOTE))
            {
                // in earlier implementations of InfAuthService the client type list was ignored in favour of more specific
                // Allow PNAgent/ICA/SilentOnly switches. Now however the only valid options for an enabled client are Native, Local and Streaming
                clientDeploymentConfiguration.getEnabledClients().Clear();
                clientDeploymentConfiguration.addEnabledClient(MPSClientType.LOCAL_ICA);
            }
        }

        /// <summary>
        /// Returns null when AdditionalExplicitAuthentication is absent, blank or None. Comparisons
        /// use the upper-cased but untrimmed value.
        /// </summary>
        public static TwoFactorAuthMethod buildTwoFactor(Dictionary<string, string> settings)
        {
            var additionalExplicitAuthSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AdditionalExplicitAuthentication.ToUpper());
            if (additionalExplicitAuthSetting == null)
                return null;

            additionalExplicitAuthSetting = additionalExplicitAuthSetting.ToUpper();
            if (Strings.IsEmptyOrWhitespace(additionalExplicitAuthSetting) || additionalExplicitAuthSetting=="NONE")
                return null;

            string passwordIntegration;

            if (additionalExplicitAuthSetting == "SAFEWORD")
                return new SafeWordAuth();

            if (additionalExplicitAuthSetting == "SECURID")
            {
                var securid = new SecurIDAuth();
                // SecurID options are applied only when their keys are present; otherwise
                // SecurIDAuth keeps its own defaults.
                passwordIntegration = GetSettingAsString(
                    settings, ConfigurationKeys.ConfKey_TwoFactorPasswordIntegration);
                if(passwordIntegration != null)
                    securid.setUsePasswordIntegration(parseOnOff(passwordIntegration));

                var useFullyQualifiedSetting = GetSettingAsString(
                    settings, ConfigurationKeys.ConfKey_TwoFactorUseFullyQualifiedUserNames);
                if (useFullyQualifiedSetting != null)
                    securid.setUseFullyQualifiedUsernames(parseOnOff(useFullyQualifiedSetting));

                return securid;
            }

            if (additionalExplicitAuthSetting == "RADIUS")
                throw new NotImplementedException("radius");

            // Names not matched above are carried, upper-cased, in a generic TwoFactorAuthMethod.
            return new TwoFactorAuthMethod(additionalExplicitAuthSetting);
        }

        /// <summary>
        /// Chooses the explicit login type from LoginType. Absent or empty means DEFAULT, which
        /// gives UDP, and NDS gives the NDS variant; matching ignores case and surrounding spaces,
        /// and any other value raises.
        /// </summary>
        public static ExplicitAuth parseExplicitAuth(Dictionary<string, string> settings)
        {
            var login = settings.GetOrDefault(ConfigurationKeys.ConfKey_LoginType.ToUpper());
            if (String.IsNullOrEmpty(login))
                login = "DEFAULT";

            var loginUpper = login.ToUpper().Trim();
            if (loginUpper.Equals("NDS"))
            {
                return CreateExplicitNDSAuth(settings);
            }
            if(loginUpper.Equals("DEFAULT"))
            {
                return CreateExplicitUDPAuth(settings);
            }
            throw new ConfigurationException(CommonStringsLocaliser.GetUnrecognizedLoginTypeMessage());
        }

        /// <summary>
        /// Builds the default explicit method: optional password policy, expiry warning from the
        /// raw settings, optional hidden domain field and a cleaned domain selection list.
        /// </summary>
        private static ExplicitAuth CreateExplicitUDPAuth(Dictionary<string, string> settings)
        {
            var explicitUDPAuth = new ExplicitUDPAuth();
            var allowChangePasswordSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AllowUserPasswordChange.ToUpper());
            if (allowChangePasswordSetting != null)
                explicitUDPAuth.setPasswordChangePolicy(parseAllowChangePassword(allowChangePasswordSetting));

            var showPasswordExpiryWarningSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_ShowPasswordExpiryWarning.ToUpper());
            var passwordExpiryWarningPeriodSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_PasswordExpiryWarningPeriod.ToUpper());
            explicitUDPAuth.setPasswordExpiryWarnPolicy(new PasswordExpiryWarningPolicy(showPasswordExpiryWarningSetting, passwordExpiryWarningPeriodSetting));

            var hideDomainFieldSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_HideDomainField.ToUpper());
            if (hideDomainFieldSetting != null)
                explicitUDPAuth.setDomainFieldHidden(parseOnOff(hideDomainFieldSetting));

            var domainSelectionSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_DomainSelection.ToUpper());

            // The domain selection is split, trimmed, stripped of blanks and de-duplicated
            // ignoring case, so "CORP, corp,,Lab" gives CORP and Lab.
            var domainSelection = parseStringList(domainSelectionSetting);
            explicitUDPAuth.setDomainSelection(removeDuplicates(domainSelection));
            return explicitUDPAuth;
        }

        private static ExplicitAuth CreateExplicitNDSAuth(Dictionary<string, string> settings)
        {
            var explicitNdsAuth = new ExplicitNDSAuth();

            var allowChangePasswordSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_AllowUserPasswordChange.ToUpper());
            if (allowChangePasswordSetting != null)
                explicitNdsAuth.setPasswordChangePolicy(parseAllowChangePassword(allowChangePasswordSetting));

            // NDSTreeName is required, and its absence raises; the stored tree name is trimmed.
            var treeNameSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_NDSTreeName.ToUpper());
            if (treeNameSetting == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoNdsTreeNameMessage());
            explicitNdsAuth.setTreeName(treeNameSetting.Trim());

            var preferredContextSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_PreferredContext.ToUpper());
            if (preferredContextSetting != null)
            {
                // Each preferred context is trimmed and added in the order it appears in the
                // setting.
                var contexts = preferredContextSetting.Split(',');
                foreach (var context in contexts)
                    explicitNdsAuth.addContext(context.Trim());
            }

            var ldapServersSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_NDSContextLookupServers.ToUpper());
            if (ldapServersSetting != null)
            {
                var ldapServers = ldapServersSetting.Split(',');
                foreach (var server in ldapServers.Select(s => s.Trim()))
                {
                    if (!server.ToLower().StartsWith("ldap://") && !server.ToLower().StartsWith("ldaps://"))
                        throw new ConfigurationException(CommonStringsLocaliser.GetInvalidNdsServerNameMessage(server));

                    explicitNdsAuth.addServer(server);
                }
            }

            var loadBalancingSetting = settings.GetOrDefault(ConfigurationKeys.ConfKey_NDSContextLookupLoadbalancing.ToUpper());
            if (loadBalancingSetting != null)
                explicitNdsAuth.setUseLoadBalancing(parseOnOff(loadBalancingSetting));

            return explicitNdsAuth;
        }

        /// <summary>
        /// Accepts only the address/mask form and returns a mask condition. A string without a
        /// slash, including a bare address, raises, so this method never returns null.
        /// </summary>
        public static AddressCondition parseAddressCondition(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoAddressConditionMessage());

            if (str.IndexOf("/") != -1)
            {
                var parts = str.Split('/');

                // There must be exactly one slash with non-blank text on both sides, so "net/" and
                // "a/b/c" are rejected.
                if (parts.Length != 2 || parts[0].Trim().Length == 0 || parts[1].Trim().Length == 0)
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidAddressConditionMessage(str));

                var left = parts[0].Trim();
                var right = parts[1].Trim();

                try
                {
                    return new AddressMaskCondition(new IPv4Address(left), new IPv4Address(right));
                }
                catch (ArgumentException)
                {
                    // IPv4Address reports malformed text with ArgumentException, which is
                    // rewrapped here with the full condition string.
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidAddressConditionMessage(str));
                }
            }

            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidAddressConditionMessage(str));
        }

        /**
         * Parses a string of the format ADDRESS:PORT,ADDRESS:PORT into a AddressTranslationMap object.
         * The string must be comma separated, where each address follows the format of:
         * 
         * RIGHT (client address/port)
         * LEFT (Agent provided address/port)
         *
         * Each port can be an empty string to mean any port, in which case the ':' can be skipped
         **/
        public static AddressTranslationMap parseAddressTranslationMap(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoAddressTranslationMapMessage());

            var retVal = new AddressTranslationMap();

            var entries = str.Split(',');
            // Entries come in agent,client pairs, and an odd count cannot pair. For example,
            // "hostA:80,hostB:8080" yields one rule translating the agent address hostA:80 to the
            // client address hostB:8080.
            if (entries.Length % 2 != 0)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidAddressTranslationMapMessage(str));

            for (int i = 0; i < entries.Length; i += 2)
            {
                var agentAddress = parseServiceAddress(entries[i]);
                var clientAddress = parseServiceAddress(entries[i + 1]);
                var rule = new AddressTranslationRule(agentAddress, clientAddress);
                retVal.AppendRule(rule);
            }

            return retVal;
        }

        /**
         * Parses a string of the format "DNS" or "DNS-PORT" or "IPv4" or "IPv4-PORT" into a AddressResolutionType enumeration
         */
        public static MPSAddressingType parseAddressResolutionType(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoAddressTypeMessage());

            // Matching ignores case and surrounding spaces, so " ipv4-port " maps to IPv4_PORT.
            var strUpper = str.Trim().ToUpper();

            if (strUpper == "DNS") return MPSAddressingType.DNS;
            if (strUpper == "DNS-PORT") return MPSAddressingType.DNS_PORT;
            if (strUpper == "IPV4") return MPSAddressingType.IPv4;
            if (strUpper == "IPV4-PORT") return MPSAddressingType.IPv4_PORT;

            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidAddressTypeMessage(str));
        }

        public static SSLConnectionMode parseSSLConnectionMode(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoSslConnModeMessage());

            var strUpper = str.Trim().ToUpper();

            // SSL uses any cipher suite and is shown by a null suite. Detect leaves both the
            // protocol and the suite null.
            if (strUpper == "SSL-ANYCIPHERS") return new SSLConnectionMode(SSLProtocol.SSL, null);
            if (strUpper == "TLS-GOVCIPHERS") return new SSLConnectionMode(SSLProtocol.TLS, CipherSuite.GOV);
            if (strUpper == "DETECT-ANYCIPHERS") return new SSLConnectionMode(null, null);

            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidSslConnModeMessage(str));
        }

        public static ProxyType parseProxyType(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoProxyTypeMessage());

            // Secure is accepted as an alias for HTTPS before the general name lookup.
            if (str.Trim().ToUpper() == "SECURE")
                return ProxyType.HTTPS;

            var proxy = ProxyType.FromString(str.Trim());
            if (proxy == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidProxyTypeMessage(str));

            return proxy;
        }

        public static KeyPassthroughOption parseKeyPassthrough(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoKeyPassthroughOptionMessage());

            // This and the following enum parsers share one pattern: null raises a missing-value
            // message, the trimmed text is mapped by fromString, and a null result raises a
            // message quoting the input.
            var kpt = KeyPassthroughOption.fromString(str.Trim());
            if (kpt == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidKeyPassthroughOptionMessage(str));

            return kpt;
        }

        public static ReconnectOption parseReconnectOption(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoReconnectOptionMessage());

            var option = ReconnectOption.fromString(str.Trim());
            if (option == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidReconnectOptionMessage(str));

            return option;
        }

        public static MPSClientType parseMPSClientType(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoClientTypeMessage());

            var ct = MPSClientType.fromString(str.Trim());
            if (ct == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidClientTypeMessage(str));

            return ct;
        }

        public static int parseHighColorIconSize(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoHighColorIconSizeMessage());

            // "None" maps to SIZE_NONE, so the requested list can carry an explicit no-icon entry.
            var strUpper = str.ToUpper().Trim();
            if (strUpper == "NONE")
                return HighColorIcons.SIZE_NONE;
            if (strUpper == "16")
                return HighColorIcons.SIZE_16;
            if (strUpper == "32")
                return HighColorIcons.SIZE_32;
            if (strUpper == "48")
                return HighColorIcons.SIZE_48;

            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidHighColorIconSizeMessage(str));
        }

        public static AppAccessMethod parseAppAccessMethod(string str, string configKey)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoClientTypeMessage());

            // The config key is passed only to name the setting in the error message.
            var appAccessMethod = AppAccessMethod.fromString(str.Trim());
            if (appAccessMethod == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidAppAccessMethodMessage(str, configKey));

            return appAccessMethod;
        }

        public static AllowChangePassword parseAllowChangePassword(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoACPMessage());

            // Matching ignores case and surrounding spaces; the accepted values are Always,
            // Expired-Only and Never.
            var strUpper = str.ToUpper().Trim();
            if (strUpper == "ALWAYS")
                return AllowChangePassword.ALWAYS;
            if (strUpper == "EXPIRED-ONLY")
                return AllowChangePassword.EXPIRED_ONLY;
            if (strUpper == "NEVER")
                return AllowChangePassword.NEVER;

            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidACPMessage(str));
        }

        public static PNAChangePasswordMethod parsePNAChangePasswordMethod(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoPnacpMethodMessage());

            var method = PNAChangePasswordMethod.fromString(str.Trim());
            if (method == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidPnacpMethodMessage(str));

            return method;
        }

        /// <summary>
        /// Accepts host, :port, host: and host:port. For example, "srv" gives a host only, ":443"
        /// gives port 443 only, "srv:" gives host srv, and "srv:80" gives host srv with port 80.
        /// </summary>
        public static ServiceAddress parseServiceAddress(string str)
        {
            if (Strings.IsEmptyOrWhitespace(str))
                throw new ConfigurationException(CommonStringsLocaliser.GetMissingServiceAddressMessage());

            var trimmedStr = str.Trim();

            if (trimmedStr.IndexOf(":") == -1)
                return new ServiceAddress(trimmedStr);

            int port;

            // support :port form
            if (trimmedStr.StartsWith(":"))
            {
                // A port that is not an integer raises an error quoting the trimmed input.
                if (!Int32.TryParse(trimmedStr.Substring(1), out port))
                    throw new ConfigurationException(CommonStringsLocaliser.GetInvalidServicePortMessage(trimmedStr));

                return new ServiceAddress(port);
            }

            // A trailing colon with no port is treated as a host-only address.
            if (trimmedStr.EndsWith(":"))
                return new ServiceAddress(trimmedStr.Substring(0, trimmedStr.Length - 1));


            // The text before the first colon is the host, and the text after it is parsed as the
            // port.
            var parts = trimmedStr.Split(':');

            if (!Int32.TryParse(parts[1], out port))
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidServicePortMessage(trimmedStr));

            var addr = parts[0];
            return new ServiceAddress(addr, port);
        }

        /// <summary>
        /// Parses the stringified tri-state representation into an value of TriState, all comparisons
        /// are case insensitive
        /// </summary>
        public static TriState parseTriState(string str)
        {
            if (str == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetNoTriStateMessage());

            // Matching ignores case and surrounding spaces; On, Off and Auto map to the three
            // states, and anything else raises.
            var strUpper = str.ToUpper().Trim();
            if (BooleanOnValue.Equals(strUpper))
                return TriState.ON;

            if (BooleanOffValue.Equals(strUpper))
                return TriState.OFF;

            if ("AUTO".Equals(strUpper))
                return TriState.AUTO;
            
            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidTriStateMessage(str));
        }

        /// <summary>
        /// Parses the stringified boolean representation into a boolean value, all comparisons
        /// are case insensitive
        /// </summary>
        public static bool parseOnOff(string str)
        {
            // Delegates with no key, so failures give the generic messages that do not name a
            // setting.
            return parseOnOff(str, null);
        }

        /// <summary>
        /// Parses the stringified boolean representation into a boolean value, all comparisons
        /// are case insensitive
        /// </summary>
        public static bool parseOnOff(string str, string configKey)
        {
            // The config key only chooses between the generic message and the one that names the
            // key; the parsing is identical in both cases.
            if (str == null)
            {
                if(configKey == null)
                    throw new ConfigurationException(CommonStringsLocaliser.GetNoOnOffMessage());

                throw new ConfigurationException(CommonStringsLocaliser.GetNoOnOffWithConfigKeyMessage(configKey));
            }

            var boolValue = ParseOnOffValue(str);
            if(boolValue != null)
                return boolValue.Value;

            if (configKey == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidOnOffMessage(str));

            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidOnOffWithConfigKeyMessage(str, configKey));
        }

        // Parses the string as an on/off value, and return the parsed value if it is valid,
        // or null if it is not.
        // NOTE: The ONLY difference between this method and parseOnOff() is that parseOnOff() throws an exception
        // if parsing fails, while this method just fails silently.
        private static bool? ParseOnOffValue(string boolString)
        {
            // The input is upper-cased and trimmed, so " on " and "ON" both give true and " Off"
            // gives false; anything else gives null.
            var boolStringUpper = boolString.ToUpper().Trim();
            if (BooleanOnValue.Equals(boolStringUpper))
                return true;
            if (BooleanOffValue.Equals(boolStringUpper))
                return false;
            return null;
        }

        /// <summary>
        /// Parses the stringified install caption state representation into a cpatype value, all comparisons
        /// are case insensitive
        /// </summary>
        public static InstallCaptionState parseInstallCaptionState(string str)
        {
            // The string is passed to fromString unchanged, and a null result raises a message
            // quoting the input.
            var captionstate = InstallCaptionState.fromString(str);
            if (captionstate == null)
                throw new ConfigurationException(CommonStringsLocaliser.GetInvalidInstallCaptionStateMessage(str));

            return captionstate;
        }

        public static List<String> removeDuplicates(IEnumerable<String> input)
        {
            if (input == null)
                return new List<String>();
            // Null input gives an empty list. Blanks are dropped and later case-insensitive
            // repeats removed while the first occurrence is kept, so ["A","a"," ","b"] gives
            // ["A","b"].
            return input.Where(s => !Strings.IsEmptyOrWhitespace(s)).Distinct(new CaseInsensitiveComparer()).ToList();
        }

        public static List<string> parseStringList(string input)
        {
            // Null is treated as empty. Items are trimmed and empty ones dropped, so " a, ,b "
            // gives ["a","b"], and null gives an empty list.
            var trimStrings = (input ?? "").Split(',').Select(t => t.Trim());
            return trimStrings.Where(str => str.Length > 0).ToList();
        }

        public static MultiFarmAuthMode parseAuthModeOption(string str)
        {
            // Null or empty means ALL. A whitespace-only value trims to empty, matches none of the
            // names, and raises.
            if (string.IsNullOrEmpty(str))
                return MultiFarmAuthMode.ALL;

            var strUpper = str.ToUpper().Trim();
            if (strUpper == "ANY")
                return MultiFarmAuthMode.ANY;
            if (strUpper == "PRIMARY")
                return MultiFarmAuthMode.PRIMARY;
            if (strUpper == "ALL")
                return MultiFarmAuthMode.ALL;

            throw new ConfigurationException(CommonStringsLocaliser.GetInvalidMultiFarmAuthenticationMessage(str));
        }

        public static void setGlobalConfigurationClientTypes(GlobalConfiguration globalcfg, List<AppAccessMethod> appAccessMethods)
        {
            // now process AppAccessMethod value and set the deprecated value in GlobalConfiguration
            // RDPRemoteOnly is an exception to the previous implementation where remote ICA and RDP were both allowed

            List<ClientType> clientTypes = new List<ClientType>();
            // RDPREMOTEONLY wins over the others and yields just RDP. Otherwise REMOTE adds ICA_30
            // and RDP and STREAMING adds RADE, so REMOTE plus STREAMING gives ICA_30, RDP, RADE,
            // and neither gives an empty list.
            if (appAccessMethods.Contains(AppAccessMethod.RDPREMOTEONLY))
            {
                clientTypes.Add(ClientType.RDP);
                globalcfg.ClientTypes = clientTypes;
                return;
            }
            if (appAccessMethods.Contains(AppAccessMethod.REMOTE))
            {
                clientTypes.Add(ClientType.ICA_30);
                clientTypes.Add(ClientType.RDP);
            }
            if (appAccessMethods.Contains(AppAccessMethod.STREAMING))
            {
                clientTypes.Add(ClientType.RADE);
            }
            globalcfg.ClientTypes = clientTypes;
        }

        private static bool IsWellFormedAbsoluteUrl(string url, params string[] allowedSchemes)
        {
            // The URL must be a well-formed absolute URI. When no schemes are passed, any scheme
            // is accepted.
            if (string.IsNullOrEmpty(url) || !Uri.IsWellFormedUriString(url, UriKind.Absolute))
                return false;
            if (CollectionUtils.IsNullOrEmpty(allowedSchemes))
                return true;
            string scheme = new Uri(url, UriKind.Absolute).Scheme;
            // The scheme is compared ignoring case against the allowed list.
            return allowedSchemes.Contains(scheme, StringComparer.OrdinalIgnoreCase);
        }

        private static string GetTrimmedStringSetting(Dictionary<string, string> settings, string key)
        {
            string value = settings.GetOrDefault(key.ToUpper());
            return value == null ? null : value.Trim();
        }

        private static bool GetOnOffSetting(Dictionary<string, string> settings, string key, bool defaultValue)
        {
            // Returns the default only when the key is absent; a present but invalid value raises
            // through parseOnOff with the key named.
            string value = settings.GetOrDefault(key.ToUpper());
            if (value == null)
                return defaultValue;
            return parseOnOff(value, key);
        }
        
        private static long? GetLongSetting(Dictionary<string, string> settings, string key,
            Func<string> formatErrorMessage)
        {
            string value = settings.GetOrDefault(key.ToUpper());
            if (value == null)
                return null;

            try
            {
                // The value is trimmed before Int64.Parse. Any parse failure, including overflow,
                // is rewrapped using the caller's message factory, which takes no argument.
                return Int64.Parse(value.Trim());
            }
            catch (Exception)
            {
                throw new ConfigurationException(formatErrorMessage());               
            }
        }

        private static int? GetIntSetting(Dictionary<string, string> settings, string key,
            Func<string, string> errorMessageGenerator, Predicate<int> valueConstraint = null)
        {
            // Returns null when the key is absent. Otherwise the trimmed value must parse as an
            // int and satisfy the optional constraint.
            string value = settings.GetOrDefault(key.ToUpper());
            if (value == null)
                return null;

            int intValue;
            if (!Int32.TryParse(value.Trim(), out intValue))
            {
                // Parse failure and constraint failure produce the same message, built from the
                // raw untrimmed value.
                throw new ConfigurationException(errorMessageGenerator(value));
            }
            if (valueConstraint != null && !valueConstraint(intValue))
            {
                throw new ConfigurationException(errorMessageGenerator(value));
            }
            return intValue;
        }

        private static void ProcessOptionalIntSetting(Dictionary<string, string> settings, string key, Action<int> successAction,
            Func<string, string> errorMessageGenerator, Predicate<int> valueConstraint = null)
        {
            // The action runs only when the key is present and valid; an absent key does nothing,
            // and an invalid value raises before the action runs.
            var value = GetIntSetting(settings, key, errorMessageGenerator, valueConstraint);
            if (value.HasValue)
                successAction(value.Value);
        }

        private static IEnumerable<string> GetMultipleSettingValues(Dictionary<string, string> settings, string keyPrefix)
        {
            // Looks up key1 through key256 in order and stops at the first missing index, so with
            // keys 1, 2 and 4 present only the first two values are returned. Nothing is read
            // until the result is enumerated.
            return Enumerable.Range(1, 256)
                .Select(i => settings.GetOrDefault("" + keyPrefix.ToUpper() + i))
                .TakeWhile(value => value != null);
        }

        /// <summary>
        /// Constraint for counts and timeouts where zero is meaningless.
        /// </summary>
        private static bool IsGreaterThanZero(int value)
        {
            return value > 0;
        }

        /// <summary>
        /// Constraint for values later cast to uint.
        /// </summary>
        private static bool IsNonNegative(int value)
        {
            return value >= 0;
        }

        /// <summary>
        /// Equality for removeDuplicates that ignores case.
        /// </summary>
        private class CaseInsensitiveComparer : IEqualityComparer<string>
        {
            #region IEqualityComparer<string> Members

            public bool Equals(string x, string y)
            {
                // Nulls compare as empty strings, so null and "" are treated as equal.
                x = x ?? "";
                y = y ?? "";
                return x.ToLower() == y.ToLower();
            }

            public int GetHashCode(string obj)
            {
                // A constant hash places every string in the same bucket, so Distinct decides
                // duplicates purely by the case-insensitive Equals above.
                return 12;
            }

            #endregion
        }

        /// <summary>
        /// The on/off constants are upper-case because callers upper-case their input before
        /// comparing with Equals.
        /// </summary>
        public static readonly string BooleanOnValue = "ON";
        public static readonly string BooleanOffValue = "OFF";
    }
}
