/*
 * Builds one WING instance from a flat dictionary of settings. The settings are parsed into a WI
 * configuration, copied into a WING Configuration and read for explicit-login rules, and the MPS
 * farm sources are then collected either directly or from a built provider chain. The file also
 * holds the Windows, UPN and user/domain/password token wrappers; each checks its credential
 * against the WingAuthenticationConfiguration built here and throws when it is not allowed.
 * Properties are set only during construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wi.config;
using com.obrotro.wi.config.auth;
using com.obrotro.wi.types;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.types;
using com.obrotro.wingmgmt.api.site;
using Obrotro.DeliveryServices.WING.Helpers;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    using Configuration = com.obrotro.wing.config.Configuration;

    public class WingStaticWrapper : IStaticWrapper
    {
        /// <summary>
        /// One factory instance is shared by all wrappers.
        /// </summary>
        private static readonly MpsSourcesFactory mpsSourcesFactory = new MpsSourcesFactory();

        /// <summary>
        /// Builds farm sources straight from the farm configurations without a provider chain, so
        /// Engine stays null and AppAccessMethodConfiguration is never set.
        /// </summary>
        public WingStaticWrapper(Dictionary<string, string> configSettings)
        {
            var wingConfiguration = BuildConfiguration(configSettings);
            Configuration = BuildWingConfiguration(wingConfiguration);

            AuthenticationConfiguration = BuildWingAuthConfiguration(wingConfiguration, configSettings);

            StaticEnvironmentAdaptor = new WingStaticEnvAdaptor();

            // Passing null lets DsProviderChainBuilder.BuildParameters derive the farm parameters
            // without caller input.
            var sources = mpsSourcesFactory.BuildSources(StaticEnvironmentAdaptor, Configuration, null);

            // Each built source is searched for MPSSourceImpl providers, duplicates are removed,
            // and the result is frozen as an array.
            Farms = ExtractFarms(sources).ToArray();

            Engine = null;
        }

        /// <summary>
        /// Builds the full provider chain described by providerChainConfig and takes the farm list
        /// from the sources found inside it.
        /// </summary>
        public WingStaticWrapper(Dictionary<string, string> configSettings, string providerChainConfig)
        {
            var wingConfiguration = BuildConfiguration(configSettings);
            Configuration = BuildWingConfiguration(wingConfiguration);
            AppAccessMethodConfiguration = wingConfiguration.AppAccessMethodConfiguration;

            AuthenticationConfiguration = BuildWingAuthConfiguration(wingConfiguration, configSettings);

            StaticEnvironmentAdaptor = new WingStaticEnvAdaptor();

            var chainBuilder = new DsProviderChainBuilder(providerChainConfig, StaticEnvironmentAdaptor, Configuration);
            // The engine must exist before ExtractFarms runs, since the farms are found by walking
            // it.
            Engine = BuildEngine(chainBuilder);
            Farms = ExtractFarms(Engine).ToArray();
        }

        public StaticEnvironmentAdaptor StaticEnvironmentAdaptor { get; private set; }

        public ISource[] Farms { get; private set; }

        public IProvider Engine { get; private set; }

        public Configuration Configuration { get; private set; }

        public AppAccessMethodConfiguration AppAccessMethodConfiguration { get; private set; }

        public WingAuthenticationConfiguration AuthenticationConfiguration { get; private set; }

        private static WIConfiguration BuildConfiguration(Dictionary<string, string> settings)
        {
            // Every key is upper-cased and every value trimmed before parsing, so key "abc" with
            // value " x " reaches the parser as "ABC" and "x". Keys that differ only in case
            // collide, and ToDictionary then throws ArgumentException.
            Dictionary<string, string> upperCaseSettings = settings.ToDictionary(kv => kv.Key.ToUpperInvariant(), kv => kv.Value.Trim());

            var config = ConfigurationParser.buildWIConfiguration(upperCaseSettings);
            //WingWrapper manages FullIconData_preference on its own using the new configiration element `requestFullIconData`
            //Still we want to keep WingWrapper working with old config which does not contain this element. So default is using that if element is not found.
            FullIconDataType requestFullIconDataValue = GetFullIconDataValue(settings, "requestFullIconData", FullIconDataType.FULL_ONLY);
            // The preference is looked up in the caller's settings rather than the upper-cased
            // copy, and the assignment replaces whatever value the parser set.
            config.GlobalConfig.RequestFullIconDataByPreference = requestFullIconDataValue;

            return config;
        }

        /// <summary>
        /// Fields are filled only when the authentication point is a WIAuthPoint with an explicit
        /// method. Otherwise the result keeps its defaults: RestrictDomains is false and both lists
        /// are null.
        /// </summary>
        private static WingAuthenticationConfiguration BuildWingAuthConfiguration(WIConfiguration wiConfig, IDictionary<string, string> settings)
        {
            var config = new WingAuthenticationConfiguration();

            var authPoint = wiConfig.AuthenticationConfiguration.getAuthPoint() as WIAuthPoint;
            if (authPoint != null)
            {
                var explicitMethod = authPoint.getAuthMethod(WIAuthType.EXPLICIT) as ExplicitAuth;
                if (explicitMethod != null)
                {
                    config.RestrictDomains = explicitMethod.getDomainsRestricted();

                    // A credential format other than these three leaves CredentialFormat at its
                    // default value.
                    if (CredentialFormat.ALL.Equals(explicitMethod.getCredentialFormat()))
                    {
                        config.CredentialFormat = WingCredentialFormat.All;
                    }
                    else if (CredentialFormat.UPN.Equals(explicitMethod.getCredentialFormat()))
                    {
                        config.CredentialFormat = WingCredentialFormat.UPN;
                    }
                    else if (CredentialFormat.DOMAIN_USERNAME.Equals(explicitMethod.getCredentialFormat()))
                    {
                        config.CredentialFormat = WingCredentialFormat.DomainUsername;
                    }

                    // Missing keys give empty lists, and an empty UPNSuffixes list later means any
                    // suffix is accepted.
                    config.LoginDomains = SafeParseStringList("loginDomains", settings) ?? new List<string>();
                    config.UPNSuffixes = SafeParseStringList("upnSuffixes", settings) ?? new List<string>();
                }
            }

            return config;
        }

        /// <summary>
        /// Exactly one source chain is used directly as the aggregator; any other count, for
        /// example three, is combined by BuildAggregatorChain. Either way, the global transformer
        /// chain wraps the result, and that outer chain is what callers receive.
        /// </summary>
        public IProvider BuildEngine(DsProviderChainBuilder builder)
        {
            Dictionary<string, object> paramsFromCaller = DsProviderChainBuilder.BuildParameters(null);

            IProvider[] sourceChains = builder.BuildSourceChains(null);
            IProvider aggregatorChain = sourceChains.Length == 1
                ? sourceChains[0]
                : builder.BuildAggregatorChain(sourceChains, paramsFromCaller);

            return builder.BuildGlobalTransformerChain(aggregatorChain, paramsFromCaller);
        }

        private static IEnumerable<ISource> ExtractFarms(IProvider provider)
        {
            // Walks the provider tree for MPSSourceImpl nodes and drops repeats, so a farm
            // reachable by two paths is listed once.
            return ProviderUtilities.FindProvidersByType<MPSSourceImpl>(provider).Cast<ISource>().Distinct();
        }

        private static IEnumerable<ISource> ExtractFarms(IEnumerable<ISource> providers)
        {
            // Flattens the searches of each source and removes duplicates across sources as well.
            return providers.SelectMany(ExtractFarms).Distinct();
        }

        private static Configuration BuildWingConfiguration(WIConfiguration wiConfig)
        {
            // Only these four parts are carried over; authentication and app access settings are
            // read from the WI configuration separately.
            var config = new Configuration
            {
                GlobalConfig = wiConfig.GlobalConfig,
                MPSFarmConfigs = wiConfig.MPSFarmConfigs,
                DMZRoutingPolicy = wiConfig.DMZRoutingPolicy,
                ClientProxyPolicy = wiConfig.ClientProxyPolicy,
            };

            return config;
        }

        private static List<string> SafeParseStringList(string key, IDictionary<string, string> settings)
        {
            string encodedArray;
            // Returns null when the key is absent or its value is null, leaving the fallback to
            // the caller.
            return (settings.TryGetValue(key, out encodedArray) && (encodedArray != null))
                ? ConfigurationParser.parseStringList(encodedArray)
                : null;
        }

        private static FullIconDataType GetFullIconDataValue(IDictionary<string, string> settings, String key, FullIconDataType defaultValue)
        {
            string unparsedValue;

            // A missing key, an empty value or a string that fromString cannot map all fall back
            // to defaultValue. On success the value is parsed a second time below.
            if (!settings.TryGetValue(key, out unparsedValue)
                || String.IsNullOrEmpty(unparsedValue)
                || (FullIconDataType.fromString(unparsedValue) == null)
                )
            {
                return defaultValue;
            }

            return FullIconDataType.fromString(unparsedValue);
        }
    }

    public class WingWindowsAccessToken : WingSIDBasedAccessToken
    {
        public WingWindowsAccessToken(com.obrotro.authentication.tokens.WindowsToken token, WingAuthenticationConfiguration authConfig)
            : base(token)
        {
            Validate(authConfig);
        }

        /// <summary>
        /// The Windows short domain is checked against LoginDomains only when RestrictDomains is
        /// set. Because this runs in the constructor, a rejected domain throws
        /// InvalidDomainException before an instance exists.
        /// </summary>
        private void Validate(WingAuthenticationConfiguration authConfig)
        {
            if (authConfig.RestrictDomains)
            {
                string domain = WindowsToken.ShortDomain;
                if (IsValidDomain(domain, authConfig.LoginDomains) == false)
                {
                    throw new Obrotro.DeliveryServices.WING.Exceptions.InvalidDomainException();
                }
            }
        }

        public string UserName
        {
            get { return WindowsToken.ShortUserName; }
        }

        public string Domain
        {
            get { return WindowsToken.ShortDomain; }
        }

        public System.Security.Principal.WindowsIdentity WindowsIdentity
        {
            get { return WindowsToken.WindowsIdentity; }
        }

        protected com.obrotro.authentication.tokens.WindowsToken WindowsToken
        {
            get { return Token as com.obrotro.authentication.tokens.WindowsToken; }
        }
    }

    public class WingUPNAccessToken : WingExplicitAccessToken
    {
        public WingUPNAccessToken(com.obrotro.authentication.tokens.UPNCredentials token, WingAuthenticationConfiguration authConfig)
            : base(token)
        {
            Validate(authConfig);
        }

        /// <summary>
        /// UPN logins are accepted only when CredentialFormat is All or UPN; otherwise
        /// UPNCredentialsDisallowedException is thrown. An empty suffix list admits any suffix;
        /// otherwise FullDomain must match an entry ignoring case, so with ["example.com"],
        /// "EXAMPLE.com" passes and "other.com" throws InvalidDomainException. RestrictDomains and
        /// LoginDomains play no part here.
        /// </summary>
        private void Validate(WingAuthenticationConfiguration authConfig)
        {
            var credentialFormat = authConfig.CredentialFormat;
            if ((credentialFormat == WingCredentialFormat.All) || (credentialFormat == WingCredentialFormat.UPN))
            {
                List<string> suffixes = authConfig.UPNSuffixes;
                if (suffixes.Count > 0)
                {
                    string suffix = UPNToken.FullDomain;
                    if (IsValidUPNSuffix(suffix, authConfig.UPNSuffixes) == false)
                    {
                        throw new Obrotro.DeliveryServices.WING.Exceptions.InvalidDomainException();
                    }
                }
            }
            else
            {
                throw new Obrotro.DeliveryServices.WING.Exceptions.UPNCredentialsDisallowedException();
            }
        }

        public string ShortDomain
        {
            get { return UPNToken.ShortDomain; }
        }

        public string FullDomain
        {
            get { return UPNToken.FullDomain; }
        }

        public string UPN
        {
            get { return UPNToken.UPN; }
        }

        protected com.obrotro.authentication.tokens.UPNCredentials UPNToken
        {
            get { return Token as com.obrotro.authentication.tokens.UPNCredentials; }
        }
    }

    public class WingUDPAccessToken : WingExplicitAccessToken
    {
        public WingUDPAccessToken(com.obrotro.authentication.tokens.UserDomainPasswordCredentials token, WingAuthenticationConfiguration authConfig)
            : base(token)
        {
            Validate(authConfig);
        }

        /// <summary>
        /// Logins are accepted only when the format is All or DomainUsername, otherwise
        /// UDPCredentialsDisallowedException is thrown; then, only with RestrictDomains set, Domain
        /// must be in LoginDomains ignoring case. The format is checked first, so a disallowed
        /// format is reported even when the domain would also fail.
        /// </summary>
        private void Validate(WingAuthenticationConfiguration authConfig)
        {
            var credentialFormat = authConfig.CredentialFormat;
            if ((credentialFormat == WingCredentialFormat.All) || (credentialFormat == WingCredentialFormat.DomainUsername))
            {
                if (authConfig.RestrictDomains)
                {
                    string domain = UDPToken.Domain;
                    if (IsValidDomain(domain, authConfig.LoginDomains) == false)
                    {
                        throw new Obrotro.DeliveryServices.WING.Exceptions.InvalidDomainException();
                    }
                }
            }
            else
            {
                throw new Obrotro.DeliveryServices.WING.Exceptions.UDPCredentialsDisallowedException();
            }
        }

        public string Domain
        {
            get { return UDPToken.Domain; }
        }

        protected com.obrotro.authentication.tokens.UserDomainPasswordCredentials UDPToken
        {
            get { return Token as com.obrotro.authentication.tokens.UserDomainPasswordCredentials; }
        }
    }
}
