using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Helpers;
using Obrotro.DeliveryServices.WING.Rade;
using com.obrotro.wi.config;
using com.obrotro.wi.config.auth;
using com.obrotro.wi.types;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.radeimpl;
using com.obrotro.wing.rade;
using com.obrotro.wing.types;
using com.obrotro.wingmgmt.api.site;
using EquivalentFarmSetElement = Obrotro.DeliveryServices.ResourcesCommon.Configuration.EquivalentFarmSetElement;
using UserSiteMappingElement = Obrotro.DeliveryServices.ResourcesCommon.Configuration.UserSiteMappingElement;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    /// <summary>
    /// Uses the WING Configuration Parser to generate a set of WING config objects to initialise
    /// the Wing Request Wrapper.
    /// </summary>
    public class WebRequestWrapperFactory : IRequestWrapperFactory
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private readonly StaticEnvironmentAdaptor env = new WingStaticEnvAdaptor();
        private readonly WingAuthenticationConfiguration authConfig;
        private readonly string radeSessionUrl;

        private readonly GlobalConfiguration globalConfig;
        private readonly List<MPSFarmConfig> farmConfigs;
        private readonly List<string> configuredBackupFarms;
        private readonly List<UserSiteMappingElement> userSiteMappings;
        private readonly DsProviderChainBuilder builder;
        private readonly FarmSetsContext defaultContext;
        private readonly UserSiteMappingElement defaultMapping;

        public WebRequestWrapperFactory(Dictionary<string,string> configSettings, string providerChainConfig, IEnumerable<UserSiteMappingElement> userSiteMappingsElements)
        {
            var wiConfig = BuildConfiguration(configSettings);
            authConfig = BuildWingAuthConfiguration(wiConfig, configSettings);
            globalConfig = wiConfig.GlobalConfig;
            farmConfigs = wiConfig.MPSFarmConfigs;
            // Recovery farms from the configuration stay backups whatever the user's farm sets say.
            configuredBackupFarms = farmConfigs.Where(config => config.IsBackup).Select(config => config.Name).ToList();
            radeSessionUrl = wiConfig.AppAccessMethodConfiguration.getRADESessionUrl();
            builder = new DsProviderChainBuilder(providerChainConfig, env, wiConfig.GlobalConfig,
                wiConfig.MPSFarmConfigs, wiConfig.DMZRoutingPolicy, wiConfig.ClientProxyPolicy);

            // ToList throws if userSiteMappingsElements is null, so the null check below never
            // sees a null list.
            userSiteMappings = userSiteMappingsElements.ToList();
            // Find the default context for all users/groups (every)
            defaultMapping = userSiteMappings != null ? userSiteMappings.FirstOrDefault(IsForEveryone) : null;
            // Build default context if there are no user site mappings defined
            if (defaultMapping != null)
                defaultContext = BuildContext(builder, defaultMapping.EquivalentFarmSetsElement.Entries().ToList());
            else
                defaultContext = BuildContext(builder, null);
        }

        /// <summary> Determines if a user site mapping is set for the everyone token</summary>
        /// <param name="mapping">User SiteMapping Element</param>
        /// <returns></returns>
        private static bool IsForEveryone(UserSiteMappingElement mapping)
        {
            return mapping.Groups.Entries().Any(grp => grp.IsEveryone());
        }

        public WingAuthenticationConfiguration WingAuthenticationConfiguration{ get { return authConfig;} }

        /// <summary>
        /// Builds a FarmSetContext for a given provider using a list of the equivalent farm set configuration.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="farmSets">List of Equivlen farm set configurations</param>
        /// <returns>populated farm set context</returns>
        private FarmSetsContext BuildContext(DsProviderChainBuilder builder, List<EquivalentFarmSetElement> farmSets)
        {
            var parameters = DsProviderChainBuilder.BuildParameters(null);
            parameters[ProviderChainKeys.EquivalentFarmSetsKey] = farmSets;
            // With no farm sets every source chain passes; with farm sets only chains whose source
            // name appears as a primary or backup farm in some set are kept.
            var farmNameTest = (farmSets != null ? GetFarmNamesTest(farmSets) : _name => true);

            var sourceChains = builder.BuildSourceChains(parameters);

            var sourceNameLookup = sourceChains.ToDictionary(sc => sc, GetFarmName);

            var filteredSources = sourceChains.Where(sc => farmNameTest(sourceNameLookup[sc])).ToArray();

            var aggregatorChain = builder.BuildAggregatorChain(filteredSources, parameters);

            var chain = builder.BuildGlobalTransformerChain(aggregatorChain, parameters);

            var sources = filteredSources.SelectMany(ProviderUtilities.FindProvidersByType<ISource>).ToList();

            // Returns null when the filtering leaves no source, so callers must treat a null
            // context as "no farms for this user" rather than an empty context.
            if (!sources.Any())
                return null;

            return new FarmSetsContext
                       {
                           Engine = chain,
                           Farms = sources,
                           EquivalentFarmSetElements = (farmSets ?? Enumerable.Empty<EquivalentFarmSetElement>()).ToList()
                       };
        }

        /// <summary>
        /// Helper method allows us for the given central engine chain to determine which farms are control plane.
        /// This is done by comparing the root of the chain to the chain for each farm set to determine which
        /// farm is configured.
        /// The WING Configuration Parser will merge any farms that have not been defined by a name into a 
        /// single anonymous farm. Therefore we extract all the named farms mentioned in the farm sets and then
        /// determine all the other 
        /// </summary>
        /// <param name="farmSets"></param>
        /// <returns></returns>
        private static Func<string, bool> GetFarmNamesTest(List<EquivalentFarmSetElement> farmSets)
        {
            var farmNames = farmSets.SelectMany(fs => fs.PrimaryFarmRefsElement.GetFarmNames());
            var backupFarmNames = farmSets.SelectMany(fs => fs.BackupFarmRefsElement.GetFarmNames());
            var namesSet = new HashSet<string>(farmNames.Concat(backupFarmNames));
            return name => namesSet.Contains(name);
        }

        /// <summary>
        /// Helper method to extract the source id from the WingSource at the end of a source chain
        /// Throws a Configuration Error if the source id is not unique.
        /// </summary>
        /// <param name="sourceChain">Source chain to evaluate for name</param>
        /// <returns>Name of source id</returns>
        private static string GetFarmName(IProvider sourceChain)
        {
            // currently the WING Configuration Parser ensures that each source chain only has one source.
            var sources = ProviderUtilities.FindProvidersByType<ISource>(sourceChain);
            if (sources.Count != 1)
            {
                if (Tracer.TraceError)
                    Tracer.WriteError("Invalid sources configuration. Multiple sources found in chain: {0}", sources.ToArrayString());
                throw new ConfigurationErrorsException(ResourcesLocaliser.InvalidOrMissingConfigurationSection("sources"));
            }
            
            return sources.First().Name;
        }

        /// <summary>
        /// Logic to extract mappings of farms to aggregation groups that are defined in the equivalent farm set configuration.
        /// </summary>
        /// <param name="farmSetElements"></param>
        /// <returns></returns>
        private static Dictionary<string, string> GetAggregationGroupsForFarms(IEnumerable<EquivalentFarmSetElement> farmSetElements)
        {
            // For each Aggregation Group extract list of DISTINCT farm names
            var groupToFarms = 
                (from pair in
                    (from efs in farmSetElements
                        select new
                                   {
                                       // A farm set with no aggregation group still forms its own
                                       // group key, so a farm listed both with and without a group
                                       // counts as two groups.
                                       g = efs.AggregationGroup,
                                       f = efs.PrimaryFarmRefsElement.GetFarmNames().Concat(efs.BackupFarmRefsElement.GetFarmNames())
                                   })
                    group pair.f by pair.g into x
                select new
                           {
                               AggGroup = x.Key,
                               FarmNames = (from fns in x from fn in fns select fn).Distinct().ToList()
                           }).ToList();

            // Find inconsistent aggregation groups for each farm
            var pars = 
                (from groupToFarm in groupToFarms
                    from fn in groupToFarm.FarmNames
                    select new {FarmName = fn, GroupName = groupToFarm.AggGroup}).ToList();

            // Each farm is grouped with the distinct aggregation groups it appears under; a farm
            // listed in groups G1 and G2 gives a count of 2 and is rejected below.
            var farmGroups =
                (from pair in pars
                    group pair.GroupName by pair.FarmName into x
                    select new {FarmName = x.Key, AggGroups = x.Distinct().ToList()}).ToList();

            var inconsistentFarms = farmGroups.Where(ff => ff.AggGroups.Count > 1).ToList();
            
            // Validate
            if (inconsistentFarms.Any())
            {
                if (Tracer.TraceError)
                {
                    ResourcesLogger.LogInvalidOrMissingConfigurationSectionError("userFarmMappings");
                    foreach (var pair in inconsistentFarms)
                        Tracer.WriteError("Farm '{0}' belongs to more than one aggregation groups: {1}",
                                          pair.FarmName, pair.AggGroups.ToArrayString());    
                }
                throw new ConfigurationErrorsException(
                    ResourcesLocaliser.ConflictingAggregationGroups(inconsistentFarms.Select(f=>f.FarmName).ToArrayString()));
            }

            // After validation every farm has exactly one group, so index 0 is that group.
            return farmGroups.ToDictionary(f => f.FarmName, f => f.AggGroups[0]);
        }

        /// <summary>
        /// Create an IRequestWrapper CurRequestWrapper for the user defined by the specified IClaimsPrincipal.
        /// This is used to support the dependency injection fo the WING request wrapper.
        /// </summary>
        /// <param name="claimsPrincipal">IClaimPrincipal representing the annonymous user</param>
        /// <returns>CurRequestWrapper representing an anonymous users web request</returns>
        public IRequestWrapper Create(IClaimsPrincipal claimsPrincipal)
        {
            if (claimsPrincipal == null)
                throw new ArgumentNullException("claimsPrincipal");

            var context = FindContextForUser(GetClaimSids(claimsPrincipal));

            if (context != null)
            {
                // Aggregation groups are written into the shared farmConfigs on every call, so the
                // values seen by the launch service are those from the most recent request's
                // context.
                MapAggregationGroupToConfig(context);
            }

            // A null context means no farms could be built for this user, and the caller gets null
            // rather than a wrapper.
            if (context == null)
                return null;
            return new WebRequestWrapper(authConfig, context.Engine, claimsPrincipal, context.Farms,
                context.EquivalentFarmSetElements, radeSessionUrl);
        }

        /// <summary>
        /// Create an IRequestWrapper CurRequestWrapper for the user defined by the specified token.
        /// This is used to support the dependency injection fo the WING request wrapper.
        /// </summary>
        /// <param name="token">WingAccessToken representing the authenticated user.</param>
        /// <returns>CurRequestWrapper representing an authenticated users web request</returns>
        public IRequestWrapper Create(WingAccessToken token)
        {
            if (token == null)
                throw new ArgumentNullException("token");

            var context = FindContextForUser(GetTokenSids(token));

            if (context != null)
            {
                MapAggregationGroupToConfig(context);
            }

            if (context == null)
                return null; 
            return new PnaWebRequestWrapper(authConfig, context.Engine, token, context.Farms, 
                context.EquivalentFarmSetElements, radeSessionUrl);
        }

        /// <summary>
        /// Maps an aggregation group to farm configs based on the information present in the farm set configuration.
        /// </summary>
        /// <param name="context"></param>
        private void MapAggregationGroupToConfig(FarmSetsContext context)
        {
            if (context.EquivalentFarmSetElements != null)
            {
                var farmAggMap = GetAggregationGroupsForFarms(context.EquivalentFarmSetElements);
                foreach (var farmConfig in farmConfigs)
                {
                    // Farms not mentioned in the context's farm sets get the default of
                    // GetOrDefault, which clears any group a previous request set.
                    farmConfig.AggregationGroup = farmAggMap.GetOrDefault(farmConfig.Name);
                }
            }
        }

        /// <summary>
        /// Creates a rade service aligned with the current configuration
        /// </summary>
        /// <returns>WFRade service</returns>
        public RadeService CreateRadeService()
        {
            var radeService = new RadeServiceImpl(env, globalConfig, farmConfigs, WingRadeRequestValidatorFactory.CreateValidator());
            
            return radeService;
        }

        /// <summary>
        /// Find the correct farm sets to use according to the given users sids, using the default set if no others match
        /// </summary>
        /// <param name="userSids">sids we are looking for</param>
        /// <returns>farm set context to use with given sids</returns>
        private FarmSetsContext FindContextForUser(List<string> userSids)
        {
            // If there are no current sids we cannot apply any mapping - the default is there to be applied (or the default default)
            if (userSids.IsNullOrEmpty() || userSiteMappings.IsNullOrEmpty())
                return defaultContext;

            try
            {
                // Find all matching farm sets for the given sids
                var matchingMaps = userSiteMappings.Where(map => !map.Groups.GetSids().Except(userSids.ToArray()).Any() || map.Equals(defaultMapping)).ToList();

                // Consolidate into a single matching context
                var matchingFarms = matchingMaps.SelectMany(itm => itm.EquivalentFarmSetsElement.Entries()).ToList();
                var mappedContext = this.BuildContext(builder, matchingFarms);

                // If no match is found use the defaults
                if (mappedContext == null)
                {
                    Tracer.WriteVerbose("No farms found for request sids: {0}, use default if defined", userSids.ToArrayString());

                    // defaultContext may itself be null when the default build found no sources,
                    // and the next line would then throw a NullReferenceException, which the
                    // ApplicationException handler does not catch.
                    mappedContext = defaultContext;
                }


                // Backup farm names come from the chosen context's farm sets only.
                var backupFarms = mappedContext.EquivalentFarmSetElements.SelectMany(mny => mny.BackupFarmRefsElement.GetFarmNames()).Distinct().ToList();

                // Now ensure all engine wing farm configs match the required setup
                foreach (var config in farmConfigs)
                {
                    config.IsBackup = configuredBackupFarms.Contains(config.Name) || backupFarms.Contains(config.Name);
                }

                return mappedContext;
            }
            catch (ApplicationException e)
            {
                // Only ApplicationException is caught; the ConfigurationErrorsException thrown by
                // GetFarmName or by the aggregation group check propagates to the caller.
                Tracer.WriteError("Failed to find group name to sid mappings: {0}", e);
            }
            return null;
        }

        private static WIConfiguration BuildConfiguration(Dictionary<string,string> settings)
        {
            // We must convert everything to uppercase according to how the WingConfiguration Parser expects it
            var upperSettings = settings.ToDictionary(kv => kv.Key.ToUpperInvariant(), kv => kv.Value.Trim());
            var wiConfig = ConfigurationParser.buildWIConfiguration(upperSettings);

            // A missing, empty or unrecognised requestFullIconData value falls back to FULL_ONLY.
            var curRequestFullIconData  = GetFullIconDataValue(settings, "requestFullIconData",  FullIconDataType.FULL_ONLY);
            wiConfig.GlobalConfig.RequestFullIconDataByPreference = curRequestFullIconData;

            return wiConfig;
        }

        private static WingAuthenticationConfiguration BuildWingAuthConfiguration(WIConfiguration wiConfig, IDictionary<string, string> settings)
        {
            var authConfig = new WingAuthenticationConfiguration();
            var curAuthPoint = wiConfig.AuthenticationConfiguration.getAuthPoint() as WIAuthPoint;
            if (curAuthPoint != null)
            {
                // Login settings are only filled when the auth point is a WIAuthPoint with an
                // explicit method; otherwise authConfig keeps its defaults.
                var curAuthMethod = curAuthPoint.getAuthMethod(WIAuthType.EXPLICIT) as ExplicitAuth;
                if (curAuthMethod != null)
                {
                    authConfig.RestrictDomains = curAuthMethod.getDomainsRestricted();
                    var curFormat = curAuthMethod.getCredentialFormat();
                    // Any credential format other than ALL, UPN or DOMAIN_USERNAME leaves
                    // CredentialFormat at its default.
                    if (CredentialFormat.ALL.Equals(curFormat))
                        authConfig.CredentialFormat = WingCredentialFormat.None;
                    else if (CredentialFormat.UPN.Equals(curFormat))
                        authConfig.CredentialFormat = WingCredentialFormat.Upn;
                    else if (CredentialFormat.DOMAIN_USERNAME.Equals(curFormat))
                        authConfig.CredentialFormat = WingCredentialFormat.DomainUsername;
                    // These keys are looked up as given, so the settings dictionary must use this
                    // exact casing.
                    authConfig.LoginDomains = SafeParseStringList("loginDomains", settings) ?? new List<string>(); //Do not allow null here
                    authConfig.UPNSuffixes = SafeParseStringList("upnSuffixes", settings) ?? new List<string>(); //Do not allow null here
                }
            }

            return authConfig;
        }

        private static List<string> GetClaimSids(IClaimsPrincipal claimsPrincipal)
        {
            var sidList = new List<string>();
            foreach (var claim in claimsPrincipal.Claims)
            {
                // Both the user sid and any group sids carried in a claim are collected, so one
                // claim can add several entries.
                if (SecurityIdentifierClaim.IsSecurityIdentifierClaim(claim))
                {
                    var claimSid = SecurityIdentifierClaim.User(claim);
                    if (!string.IsNullOrEmpty(claimSid))
                    {
                        sidList.Add(claimSid);
                    }

                    var group = SecurityIdentifierClaim.Groups(claim);
                    if (group != null)
                    {
                        sidList.AddRange(group);
                    }
                }
            }

            // The empty list is still returned, and FindContextForUser then falls back to the
            // default context.
            if (sidList.Count == 0)
            {
                // If no user or group sids are found in the request, profile/farm mapping will fail, so log event with critical severity - not enough mapping information
                Tracer.WriteError("Farm-filtering enabled, but no sid claims found in request");
                ResourcesLogger.LogMissingSidsClaimInTokenError();
            }

            return sidList;
        }

        private static List<string> GetTokenSids(WingAccessToken token)
        {
            var sidList = new List<string>();
            
            var sidBasedToken = token as WingSIDBasedAccessToken;
            // Tokens that are not sid based give no sids and so always get the default context.
            if (sidBasedToken == null) return sidList;

            // Group sids are only added when a user sid is present, so a token carrying only group
            // sids gives an empty list.
            if (!string.IsNullOrEmpty(sidBasedToken.UserSID))
            {
                sidList.Add(sidBasedToken.UserSID);

                if (sidBasedToken.GroupSIDs != null && sidBasedToken.GroupSIDs.Length > 0)
                {
                    sidList.AddRange(sidBasedToken.GroupSIDs);
                }
            }

            if (sidList.Count == 0)
            {
                // If no user or group sids are found in the request, profile/farm mapping will fail, so log event with critical severity - not enough mapping information
                Tracer.WriteError("[PnaWebRequestWrapperFactory] Farm-filtering enabled, but no sids found in request");
                ResourcesLogger.LogMissingSidsClaimInTokenError();
            }

            return sidList;
        }

        private static List<string> SafeParseStringList(string key, IDictionary<string, string> settings)
        {
            string value;
            // Returns null for a missing key or null value, which callers replace with an empty
            // list.
            if (settings.TryGetValue(key, out value) && (value != null))
                return ConfigurationParser.parseStringList(value);
            else
                return null;
        }

        private static FullIconDataType GetFullIconDataValue(IDictionary<string,string> settings, string key, FullIconDataType defaultValue)
        {
            string curValue;
            var success = settings.TryGetValue(key, out curValue);
            if (!success || (string.IsNullOrEmpty(curValue)))
                return defaultValue;  //default;

            var result    = FullIconDataType.fromString(curValue);
            
            // fromString gives null for an unrecognised value, which maps to the default.
            return (result ?? defaultValue);  // will be null if configured value was not a valid one.
        }

    }
}
