/*
 * Narrows the farms a WING static wrapper exposes to those whose configured groups share a
 * security identifier with a caller's group SIDs. The farm-to-group-name mappings are fixed at
 * construction. Group names are turned into SIDs lazily: TryDefaultInitialization uses the Active
 * Directory lookup, and otherwise the first FilterFarms call uses the WING lookup against the
 * wrapper it is given. Initialization and filtering both run under one lock, and once a SID
 * mapping is stored it is never rebuilt. The constructor can replace either lookup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WING;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Groups
{
    public partial class FarmGroupFilter : IFarmGroupFilter
    {
        private const string FarmGroupFilterNotInitializedErrorId = "FarmGroupFilterNotInitialized";

        private static readonly Obrotro.DeliveryServices.Diagnostics.Tracer Tracer = TraceHelper.Tracer;
        /// <summary>
        /// Defaults used when the constructor receives null for either lookup delegate.
        /// </summary>
        private static readonly Func<IEnumerable<string>, IDictionary<string, string>> DefaultSidsLookupUsingAd = ActiveDirectoryGroupToSidsUtilities.FindSidsForNamesUsingActiveDirectory;
        private static readonly Func<IStaticWrapper, IEnumerable<string>, IDictionary<string, string>> DefaultSidsLookupUsingWing = WingGroupToSidUtilities.FindSidsForNamesUsingWing;

        private readonly ImmutableMappings<string, string> farmNameToGroupNamesMappings;
        private readonly ReadOnlyCollection<string> groupNames;
        private readonly Func<IEnumerable<string>, IDictionary<string, string>> findSidsUsingActiveDirectoryFunc;
        private readonly Func<IStaticWrapper, IEnumerable<string>, IDictionary<string, string>> findSidsUsingWingFunc;

        /// <summary>
        /// Guards initialized and farmNameToGroupSidsMapping, which are written only in Initialize,
        /// always while this lock is held.
        /// </summary>
        private readonly object lockObject = new object();
        private ImmutableMappings<string, string> farmNameToGroupSidsMapping;
        private bool initialized;

        public FarmGroupFilter(IDictionary<string, IEnumerable<string>> farmToGroupsMappings)
            : this(farmToGroupsMappings, DefaultSidsLookupUsingAd, DefaultSidsLookupUsingWing)
        {
        }

        public FarmGroupFilter(IDictionary<string, IEnumerable<string>> farmToGroupsMappings, Func<IEnumerable<string>, IDictionary<string, string>> findSidsUsingActiveDirectoryFunc, Func<IStaticWrapper, IEnumerable<string>, IDictionary<string,string>> findSidsUsingWingFunc)
        {
            if (farmToGroupsMappings == null)
                throw new ArgumentNullException("farmToGroupsMappings");

            this.findSidsUsingActiveDirectoryFunc = findSidsUsingActiveDirectoryFunc ?? DefaultSidsLookupUsingAd;
            this.findSidsUsingWingFunc = findSidsUsingWingFunc ?? DefaultSidsLookupUsingWing;

            farmNameToGroupNamesMappings = new ImmutableMappings<string, string>(farmToGroupsMappings);
            // Distinct group names across all farms, computed once so each lookup asks for every
            // group a single time.
            groupNames = FindAllGroupNames(farmNameToGroupNamesMappings);

            initialized = false;
        }

        public bool TryDefaultInitialization()
        {
            // The lambda defers the Active Directory query so it runs only if the filter is not
            // yet initialized.
            lock (lockObject)
                return TryInitialize(() => findSidsUsingActiveDirectoryFunc(groupNames));
        }

        bool TryInitialize(Func<IDictionary<string, string>> findSidsFunc)
        {
            // Short-circuits once initialized, so findSidsFunc is not invoked and no lookup
            // repeats; otherwise the lookup runs and Initialize decides whether its result is
            // usable.
            return initialized || Initialize(findSidsFunc());
        }

        public Collection<ISource> FilterFarms(IStaticWrapper staticWrapper, IEnumerable<string> groupSids)
        {
            if (staticWrapper == null)
                throw new ArgumentNullException("staticWrapper");
            if (groupSids == null)
                throw new ArgumentNullException("groupSids");

            lock (lockObject)
            {
                // If neither an earlier call nor this WING lookup produced a mapping, the call
                // fails with the error id as its message, and a later call tries the lookup again.
                if (!TryInitialize(() => findSidsUsingWingFunc(staticWrapper, groupNames)))
                    throw new ApplicationException(FarmGroupFilterNotInitializedErrorId);

                // A farm that is not in the SID mapping gets null from the indexer, and
                // IsIntersection receives that value as is.
                var farmsPairedWithTheirGroupSids = staticWrapper.Farms.Select(farm => new
                {
                    farm,
                    farmSids = farmNameToGroupSidsMapping[farm.Name]
                });

                var filteredFarms = farmsPairedWithTheirGroupSids
                    .Where(g => IsIntersection(groupSids, g.farmSids))
                    .Select(g => g.farm);

                // ToList runs the lazy query before the lock is released, so the returned
                // collection is a finished list.
                return new Collection<ISource>(filteredFarms.ToList());
            }
        }

        private bool Initialize(IDictionary<string, string> groupsToSids)
        {
            // An empty or null lookup result counts as failure only when there were groups to
            // resolve; with no configured groups, initialization goes ahead and stores an empty
            // mapping.
            if (groupsToSids.IsNullOrEmpty() && !groupNames.IsNullOrEmpty())
                return false;

            var missingGroupNames = new List<string>();
            var mappings = new Dictionary<string, IEnumerable<string>>();

            foreach (var farmName in farmNameToGroupNamesMappings.Keys)
            {
                var groupNamesForSid = farmNameToGroupNamesMappings[farmName];
                var sids = TranslateGroupNamesToSids(groupNamesForSid, groupsToSids, missingGroupNames);

                // A farm with none of its groups resolved is left out of the mapping, so the
                // indexer returns null for it.
                if (sids.Count > 0)
                {
                    mappings.Add(farmName, sids);
                }
            }

            if (missingGroupNames.Count() > 0)
            {
                Tracer.WriteWarning("No sids were found for the following groups {0}", missingGroupNames);
                Models.ResourcesLogger.LogSidsNotFoundForGroupsWarning(missingGroupNames.ToArray());
            }

            // Example: farms A→[g1] and B→[g2] with only g1 resolved give {A:[sid1]} and
            // initialize even though g2 is missing. If the lookup returned only unconfigured
            // names, mappings is empty while groups are missing, so initialization fails and the
            // next call retries.
            if (mappings.Count > 0 || missingGroupNames.Count == 0)
            {
                farmNameToGroupSidsMapping = new ImmutableMappings<string, string>(mappings);
                initialized = true;
            }

            return initialized;
        }

        /// <summary>
        /// Each name without an entry in groupsToSids is appended to missingGroupNames, which is
        /// shared across farms, so a group used by two farms is listed twice.
        /// </summary>
        private static List<string> TranslateGroupNamesToSids(IEnumerable<string> groupNames, IDictionary<string, string> groupsToSids, ICollection<string> missingGroupNames)
        {
            var sids = new List<string>();
            string sid;

            foreach (var groupName in groupNames)
            {
                if (groupsToSids.TryGetValue(groupName, out sid))
                {
                    sids.Add(sid);
                }
                else
                {
                    missingGroupNames.Add(groupName);
                }
            }

            return sids;
        }

        private static ReadOnlyCollection<string> FindAllGroupNames(ImmutableMappings<string, string> mappings)
        {
            var allGroups = mappings.Keys
                .SelectMany(farmName => mappings[farmName])
                .Distinct()
                .ToList();

            return new ReadOnlyCollection<string>(allGroups);
        }
    }
}
