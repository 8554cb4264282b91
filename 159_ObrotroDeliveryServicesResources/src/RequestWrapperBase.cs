/*
 * Base for per-request wrappers that hold the provider engine, the request context and the
 * equivalent farm set configuration, and report which farm names belong to an aggregation group.
 * Subclasses set IsPassthrough and IsSmartcard after this constructor runs. Farm name lookups
 * filter the configured elements by group, flatten their primary and then backup farm references,
 * and drop repeats while keeping the first occurrence. Elements that are not in Prioritise mode
 * are shuffled again on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.WING.Adaptors;
using Utilities;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public abstract class RequestWrapperBase : IRequestWrapper
    {
        protected RequestWrapperBase(WingAuthenticationConfiguration authConfig, Context context, IProvider engine, IEnumerable<ISource> farms, List<EquivalentFarmSetElement> equivalentFarmSetElements, string radeSessionUrl)
        {
            // Every argument except radeSessionUrl must be non-null; a null argument throws
            // ArgumentNullException naming that parameter.
            if (authConfig == null) throw new ArgumentNullException("authConfig");

            if (context == null) throw new ArgumentNullException("context");
            if (engine == null) throw new ArgumentNullException("engine");
            if (farms == null) throw new ArgumentNullException("farms");
            if (equivalentFarmSetElements == null) throw new ArgumentNullException("equivalentFarmSetElements");

            Engine = engine;
            Context = context;
            RADESessionUrl = radeSessionUrl;
            
            EquivalentFarmSetElements = equivalentFarmSetElements;
        }

        public Context Context { get; private set; }

        public bool IsPassthrough { get; protected set; }

        public bool IsSmartcard { get; protected set; }

        public IProvider Engine { get; private set; }

        public string RADESessionUrl { get; private set; }

        protected List<EquivalentFarmSetElement> EquivalentFarmSetElements { get; private set; }

        /// <summary>
        /// Primaries from all matching elements come first, then backups. In Prioritise mode,
        /// primaries [A, B] and backups [B, C] give [A, B, C], because B keeps its first position.
        /// </summary>
        public List<string> GetAggregationFarmNames(string aggregationGroup)
        {
            List<EquivalentFarmSetElement> equivalentFarmSets = GetEquivalentFarmSets(aggregationGroup);

            var allPrimaryFarms = equivalentFarmSets.SelectMany(GetPrimaryFarmNames);
            var allBackupFarms = equivalentFarmSets.SelectMany(GetBackupFarmNames);
            List<string> allFarms = allPrimaryFarms.Concat(allBackupFarms).DistinctPreservingOrder().ToList();
            return allFarms;
        }

        public List<string> GetAggregationPrimaryFarmNames(string aggregationGroup)
        {
            List<EquivalentFarmSetElement> equivalentFarmSets = GetEquivalentFarmSets(aggregationGroup);
            var allPrimaryFarms = equivalentFarmSets.SelectMany(GetPrimaryFarmNames).DistinctPreservingOrder().ToList();
            return allPrimaryFarms;
        }

        private List<EquivalentFarmSetElement> GetEquivalentFarmSets(string aggregationGroup)
        {
            // Group names match by exact, case-sensitive string equality; a group with no elements
            // yields empty lists from both public methods.
            return EquivalentFarmSetElements.Where(efs => efs.AggregationGroup.Equals(aggregationGroup)).ToList();
        }

        private IEnumerable<string> GetPrimaryFarmNames(EquivalentFarmSetElement efs)
        {
            return GetFarmNames(efs.PrimaryFarmRefsElement, efs.LoadBalanceMode);
        }

        private IEnumerable<string> GetBackupFarmNames(EquivalentFarmSetElement efs)
        {
            // Backup names use the same element's LoadBalanceMode, so they are shuffled exactly
            // when that element's primaries are.
            return GetFarmNames(efs.BackupFarmRefsElement, efs.LoadBalanceMode);
        }

        private IEnumerable<string> GetFarmNames(FarmRefElementCollection farmRefs, LoadBalanceMode loadBalanceMode)
        {
            IEnumerable<string> farms = farmRefs.Entries().Select(farmRef => farmRef.FarmName);

            // randomise the farms if that is what we want. Loadbalance. It's not affecting the order of the farms but rather the order in which we check the farms
            if (loadBalanceMode != LoadBalanceMode.Prioritise)
            {
                // The shuffle runs on every call, and ToList fixes its order once so later
                // enumeration sees one consistent order; Prioritise returns the configured order
                // unshuffled.
                return RandomUtilities.GetInRandomOrder(farms).ToList();
            }

            return farms;
        }
    }
}
