using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using com.obrotro.wing.core;
using PublicAPI.coreapi;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.WingWeb.Properties;
using Obrotro.DeliveryServices.WING.Helpers;
using Utilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    /// <summary>
    /// This class builds entries in the list of aggregation groupings used for session and data
    /// aggregation. Each aggregation grouping consists of one primary group and one backup
    /// group.  A primary group consists of one or more farm collections.  Each farm collection
    /// consists of a load balance mode and one or more "equivalent" farms.  Each farm might
    /// contain a primary machine and one or more failover machines or they can be a round robin
    /// load balancing set of machines. A backup group consists of one farm collection. 
    /// 
    /// Farm equivalency sets are defined in the WI config. These provide "families" of equivalent
    /// farms. Clients can ask for resources in different 'aggregation families'. The equivalent farm
    /// concept allows these different families to be confederated together for the purposes of 
    /// aggregating applications sessions and data in a D2RR based web site.
    /// 
    /// Farm equivalency sets provide the ability to specify primary farms andresource failover.
    /// Within farm equivalency sets each equivalent group of farms can be defined
    /// as having a primary set and a backup set. For a given user request,
    /// resource retrieval will first attempt to retrieve from a set in the primary set.
    /// In the event that the request fails, it will then attempt to retrieve from
    /// a set in the backup set.
    /// </summary>
    public static class AggregationGroupingUtilities
    {
        /// <summary>
        /// This method takes a list of UMC sources and a list of EquivalentFarmSet elements and returns a list of AggregationGroupings.
        /// 
        /// If the farmSets parameter is null, this method creates a default list of aggregation groupings with one farm per grouping.
        /// 
        /// A primary farm is a farm that is used when sessions are aggregated.  Farm sets can rely on either load balancing (i.e. round
        /// robin) or prioritisation (i.e. backup) to provide fault tolerance.
        /// 
        /// A prioritise farm source configuration is when one farm is called the primary farm, and all other farms in the set are used 
        ///  as "backups" to the primary.
        /// 
        /// A load balanced source configuration is when every farm in the farm source set is treated equally, and
        /// requests to WI are load balanced amongst the available farms.
        /// </summary>
        /// <exception cref="ConfigurationErrorsException">If farm set is malformed
        /// or missing source references.</exception>
        public static List<AggregationGrouping> BuildAggregationGroupings(IEnumerable<IProvider> sources, IEnumerable<EquivalentFarmSetElement> farmSets)
        {
            // A null farmSets means no equivalency configuration at all; an empty list is not null
            // and yields no groupings, so every source is then left out of aggregation.
            if (farmSets == null)
            {
                // The global configuration didn't define any equivalent farm sets. This might be because the global configuration
                // didn't exist or didn't define the farmSets. Our default behaviour (for backwards compatibility) is to create
                // an aggregation grouping for each defined farm. 
                return sources.Select(BuildDefaultAggregationGrouping).ToList();
            }

            // The list of farm names can be built from the farm sets configuration element. But it is also important to verify
            // that the farms which are activated in the config file do actually exist. The most efficient way to do this is to
            // first fetch a list of all available farms. Then we make sure that any reference to a farm
            // in the farm set is in the list of activated or available farms.
            var sourceLookup = sources.ToDictionary(GetFarmName);

            // We are given a list of EquivalentFarmSetElements. This list might contain the same aggregation group
            // multiple times, so we use GroupBy to collect the elements sharing an aggregation group and backup farms and
            // construct a union list of primary farms associated with the aggregation group.
            return farmSets.GroupBy(GetAggregationGroupKey).Select(
                group => BuildAggregationGrouping(group.ToList(), sourceLookup)).ToList();
        }

        /// <summary>
        /// Elements with the same group and the same backup farms in the same order share a key and
        /// merge into one grouping. The separator is a literal backslash followed by t, not a tab,
        /// so group "G" with backups "A","B" gives the key G\tA\tB with literal backslash-t
        /// separators.
        /// </summary>
        private static string GetAggregationGroupKey(EquivalentFarmSetElement efsElement)
        {
            // Key is [group\tbackup farms]
            // The farm names are returned in whichever order they are specified in
            return efsElement.AggregationGroup + "\\t" + String.Join("\\t", efsElement.BackupFarmRefsElement.GetFarmNames().ToArray());
        }  

        /// <summary>
        /// Used when no farm sets are configured: one grouping per source, no aggregation group
        /// name, and an empty backup collection so later code can rely on BackupFarms being
        /// non-null.
        /// </summary>
        private static AggregationGrouping BuildDefaultAggregationGrouping(IProvider sourceChain)
        {
            var primaryGroup = new FarmsCollection
            {
                LoadBalanceMode = LoadBalanceMode.Prioritise,
                Farms = new List<IProvider> { sourceChain }
            };

            var backupGroup = new FarmsCollection
            {
                LoadBalanceMode = LoadBalanceMode.Prioritise,
                Farms = new List<IProvider>()
            };

            return new AggregationGrouping
            {
                AggregationGroup = null,
                PrimaryFarmCollections = new List<FarmsCollection> { primaryGroup },
                BackupFarms = backupGroup
            };
        }

        /// <summary>
        /// The list is never empty because it comes from a GroupBy group. Every element shares the
        /// first one's group and backup farms by construction of the key, so the first element
        /// stands for all. Each element adds its own primary collection with its own load balance
        /// mode.
        /// </summary>
        private static AggregationGrouping BuildAggregationGrouping(List<EquivalentFarmSetElement> efsElements, Dictionary<string, IProvider> sourceLookup)
        {
            string group = efsElements[0].AggregationGroup;
            // Backup farms are always tried in prioritised order, whatever mode the element
            // declares.
            var backupGroup = BuildFarmCollection(efsElements[0].BackupFarmRefsElement, LoadBalanceMode.Prioritise, sourceLookup);
            var primaryGroup = efsElements.Select(efsElement => BuildFarmCollection(efsElement.PrimaryFarmRefsElement, efsElement.LoadBalanceMode, sourceLookup)).ToList();

            return new AggregationGrouping
                       {
                           AggregationGroup = group,
                           PrimaryFarmCollections = primaryGroup,
                           BackupFarms = backupGroup
                       };
        }

        private static FarmsCollection BuildFarmCollection(FarmRefElementCollection farmRefsElement, LoadBalanceMode loadBalanceMode, Dictionary<string, IProvider> sourceLookup)
        {
            return new FarmsCollection
            {
                Farms = BuildFarmsList(farmRefsElement, sourceLookup),
                LoadBalanceMode = loadBalanceMode
            };
        }

        /// <summary>
        /// Order follows the configuration. Missing references are reported before duplicates, so a
        /// list that has both reports only the missing ones.
        /// </summary>
        private static List<IProvider> BuildFarmsList(FarmRefElementCollection farmRefsElement, Dictionary<string, IProvider> farmLookup)
        {
            var farmNames = farmRefsElement.GetFarmNames();
            var farmSources = farmNames.SelectIgnoringNulls(farmName => farmLookup.GetOrDefault(farmName)).ToList();

            // Unknown names are dropped by SelectIgnoringNulls, so a shorter result means at least
            // one reference has no matching source.
            if (farmSources.Count < farmNames.Count)
            {
                // This means one or more of the farms doesn't exist
                var invalidFarms = (from name in farmNames where !farmLookup.ContainsKey(name) select name).ToArray();

                var exceptionMessage = String.Format(Resources.MissingFarmsMessage, invalidFarms.ToArrayString());
                throw new ConfigurationErrorsException(exceptionMessage);
            }

            // Check for duplicate farm names
            var duplicates = farmNames.Duplicates().ToList();
            // Duplicates pass the lookup because each copy resolves to the same source, so they
            // must be caught here.
            if (duplicates.Count > 0)
            {
                var exceptionMessage = String.Format(Resources.DuplicateFarmsMessage, duplicates.ToArrayString());
                throw new ConfigurationErrorsException(exceptionMessage);
            }

            return farmSources;
        }

        // UMC only supplies one farm per source chain
        // Also, it doesn't actually call farm "farms" "farms", but sources
        // So, for our own sanity we use the source name as the "farmName"
        // When the farm source list are read out of WI config there
        // is only one source that can be provided as the source name
        private static string GetFarmName(IProvider sourceChain)
        {
            // The name of the one source in the chain serves as the farm name that farm refs are
            // matched against.
            var sources = ProviderUtilities.FindProvidersByType<ISource>(sourceChain);
            if (sources.Count != 1)
            {
                var exceptionMessage = String.Format(Resources.MultipleSourceChainMessage, sources.ToArrayString());
                throw new ConfigurationErrorsException(exceptionMessage);
            }

            return sources.First().Name;
        }
    }
}
