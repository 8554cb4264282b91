/*
 * Queries the wing engine for client-visible resources and wraps them as ResourceWrapper objects,
 * merging resources that share an aggregation id into one wrapper. Every query built here goes
 * through EnumerateWingResources, which runs it on request.Engine, drops resources whose first
 * type is in the ignored list and turns a SourceIOException into a FarmUnavailableException.
 * FindResourceById returns a single wrapper and can try farms with active sessions first.
 * GetAllResourcesForIdLazy yields one wrapper per farm. It orders primary farms before the other
 * farms and plain resources before Secondary ones, and a shared set keeps any farm from being
 * queried twice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters;
using com.obrotro.wing;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class ResourceUtilities
    {
        /// <summary>
        /// Used only for the warning FindResourceById writes when an unaggregated id resolves to an
        /// aggregated resource.
        /// </summary>
        private static readonly Tracer tracer = WingTraceHelper.Tracer;

        /// <summary>
        /// A farm resource carrying this keyword is held back by
        /// GetFarmsResourcesHandlingAppAffinity and yielded after the farm's non-secondary
        /// resources.
        /// </summary>
        private const string SecondaryResourceKeyword = "Secondary";
        private const string PrimaryResourceKeyword = "Primary";
        
        // Ignore resource types of resources that are child resources of services
        private static readonly string[] ignoredResourceTypes = new string[] { "Obrotro.MPS.Session", "Obrotro.MPS.CurrentSessions", "Obrotro.Folder" };

        /// <summary>
        /// Enumerates resources across all sources and wraps them, with both steps inside the
        /// counter scope. The engine status is mapped through ToEnumerationType, so callers can
        /// tell a finished enumeration from one that is still waiting or needs a retry.
        /// </summary>
        public static ResourcesEnumerationResult FindResources(IRequestWrapper request)
        {
            using (new FindAllResourcesCounter())
            {
                // Every query built in this class carries this same DisplayPath rule, so single-id
                // lookups apply the same visibility filter as full enumeration.
                var pathKeyValueLockPair = new QueryRule("Obrotro.DisplayPath", QueryOperator.Contains, string.Empty);
                var queryForWrappingClientVisibleResources = new Query(
                    Query.QuerySelectType.All,
                    Query.QuerySourceSelectorType.AllSources,
                    pathKeyValueLockPair);

                var resourcesQueryResult = EnumerateWingResources(request, queryForWrappingClientVisibleResources);
                var wrappedResources = WrapResources(resourcesQueryResult.Resources);

                return new ResourcesEnumerationResult
                                 {
                                     Resources = new Collection<ResourceWrapper>(wrappedResources),
                                     EnumerationType = resourcesQueryResult.Status.ToEnumerationType()
                                 };
            }
        }

        /// <summary>
        /// Groups resources by aggregation id together with their resource types as a string. Each
        /// resource with a null or empty aggregation id gets its own wrapper, and each aggregated
        /// group becomes one wrapper. Example: A(agg ""), B(agg "x", types T), C(agg "x", types T),
        /// D(agg "x", types U) gives wrappers A, [B,C], [D].
        /// </summary>
        public static List<ResourceWrapper> WrapResources(List<Resource> resources)
        {
            // Create primary and unaggregated resource wrappers for all resources not members of an aggregated app/farm
            var unaggregatedResources =
                resources.GroupBy(r => new { AggregationId = r.GetAggregationId(), ResourceTypes = r.GetResourceTypes().ToArrayString() })
                    .ToList();
            // Despite its name, unaggregatedResources holds every group. Only groups with an empty
            // key are flattened here, so each of their resources is wrapped alone.
            var primaryResourceWrappers =
                unaggregatedResources.Where(g => String.IsNullOrEmpty(g.Key.AggregationId))
                    .SelectMany(g => g)
                    .Select(r => new ResourceWrapper(r)).ToList();

            // Create single aggregated resource wrapper from all resources in an aggregation group
            var groupedResourceWrappers =
                unaggregatedResources
                    .Where(g => !String.IsNullOrEmpty(g.Key.AggregationId))
                    .Select(g => new ResourceWrapper(g.ToList())).ToList();

            // Unaggregated wrappers come first, then the aggregated groups, in the order GroupBy
            // first met each key.
            var resourceWrappers = primaryResourceWrappers.Concat(groupedResourceWrappers).ToList();
            return resourceWrappers;
        }

        /// <summary>
        /// Returns null for an empty id, for no match, or when an unaggregated id resolves to a
        /// resource that carries an aggregation id. An id that AggregatedResourceId.TryParse
        /// accepts yields one wrapper over every match found.
        /// </summary>
        public static ResourceWrapper FindResourceById(
            IRequestWrapper request,
            string id,
            bool prioritiseFarmsWithSessions = false)
        {
            if (String.IsNullOrEmpty(id))
            {
                return null;
            }

            // A null from TryParse marks the id as a plain resource id, which is then looked up by
            // Obrotro.Id rather than by aggregation rules.
            var aggregatedResourceId = AggregatedResourceId.TryParse(id);
            var isAggregatedResource = aggregatedResourceId != null;
            QueryResult queryResult = null;
            var foundResult = false;
            // When sessions are prioritised, a session farm is tried first, so the launch can reuse
            // an existing session. When no such farm has a match, the query below runs across all
            // sources instead.
            if (isAggregatedResource && prioritiseFarmsWithSessions)
            {
                // Try to find an aggregated result for any farm that has an existing session, this is to reduce the chance
                // that we create a new session server side
                var farms = MultiSiteUtilities.FindAggregatedFarmsWithActiveSessions(request, aggregatedResourceId.AggregationGroupName);
                // With no session farms, foundResult stays false and the general query below runs.
                if (farms.Any())
                {
                    var queryTemplate = BuildFirstAggregatedResourceIdQueryAllFarms(
                        id,
                        aggregatedResourceId.AggregationGroupName);
                    // The AllFarms template selects explicit sources; this rule names them as only
                    // the farms that already have sessions.
                    queryTemplate.Rules.Add(new QueryRule("Obrotro.NameOfSource", QueryOperator.Equals, farms.ToArray()));

                    using (new FindResourceByIdCounter())
                    {
                        queryResult = EnumerateWingResources(request, queryTemplate);
                        // An empty result leaves foundResult false, so the query below runs and
                        // replaces queryResult.
                        foundResult = (queryResult.Resources.Count != 0);
                    }
                }
            }

            if (!foundResult)
            {
                // This runs when the id is not aggregated, sessions are not prioritised, or the
                // session-farm query found nothing.
                // queryResult is always set after this block.
                var resourceIdQuery = isAggregatedResource
                                          ? BuildFirstAggregatedResourceIdQueryBestFarms(
                                              id,
                                              aggregatedResourceId.AggregationGroupName)
                                          : BuildResourceIdQuery(id);

                using (new FindResourceByIdCounter())
                {
                    queryResult = EnumerateWingResources(request, resourceIdQuery);
                }
            }
            
            var resources = queryResult.Resources;
            if (resources.Count == 0)
            {
                return null;
            }

            if (isAggregatedResource == false)
            {
                // The first match is still used; the log records that the id was not unique.
                if (resources.Count > 1)
                {
                    // Log when multiple resources in query for a single resource
                    ResourcesLogger.LogMultipleResourcesForId(id);
                }

                var resource = resources.First();
                // A plain id must not surface a member of an aggregation group, so a matching
                // aggregated resource is treated as not found.
                if (!String.IsNullOrEmpty(resource.GetAggregationId()))
                {
                    tracer.WriteWarning(
                        "Single resource id '{0}' used to find aggregated resource, do not return", id);
                    return null;
                }
                var resourceWrapper = new ResourceWrapper(resource);
                return resourceWrapper;
            }
            else
            {
                // Every match is wrapped together, possibly from several farms, rather than only
                // the first.
                var resourceWrapper = new ResourceWrapper(resources);
                return resourceWrapper;
            }
        }

        /// <summary>
        /// For an aggregated id, the returned iterator queries nothing until it is enumerated. For
        /// a plain id, GetUnaggregatedResources runs its query during this call, and only the
        /// wrapping is deferred.
        /// </summary>
        public static IEnumerable<ResourceWrapper> GetAllResourcesForIdLazy(IRequestWrapper request, string id, bool prioritiseFarmsWithSessions)
        {
            if (AggregatedResourceId.TryParse(id, out var aggregatedResourceId))
            {
                return GetAllAggregatedResourcesForIdLazy(request, id, aggregatedResourceId, prioritiseFarmsWithSessions);
            }

            return GetUnaggregatedResources(request, id);
        }

        /// <summary>
        /// Iterator that yields at most one wrapper per farm in a fixed order. With
        /// prioritiseFarmsWithSessions, primary farms with a session come first, then the remaining
        /// primary farms, then the remaining group farms. handledFarms is shared by all three
        /// passes. Example: farms [F1,F2,F3], primary [F1,F2], session on F2 gives queries F2, F1,
        /// F3.
        /// </summary>
        private static IEnumerable<ResourceWrapper> GetAllAggregatedResourcesForIdLazy(
            IRequestWrapper request,
            string id,
            AggregatedResourceId aggregatedResourceId,
            bool prioritiseFarmsWithSessions)
        {
            var handledFarms = new HashSet<string>();
            var aggregationGroup = aggregatedResourceId.AggregationGroupName;
            
            var farms = request.GetAggregationFarmNames(aggregationGroup);
            var primaryFarms = request.GetAggregationPrimaryFarmNames(aggregationGroup);

            // The local functions capture request, group and id, so the helper passes take only a
            // farm name.
            bool SessionExistsForAggregatedFarm(string farm)
            {
                return MultiSiteUtilities.SessionExistsForAggregatedFarm(request, aggregationGroup, farm);
            }

            ResourceWrapper FindAggregatedResourceForIdAndFarm(string farm)
            {
                return ResourceUtilities.FindAggregatedResourceForIdAndFarm(
                    request,
                    id,
                    aggregatedResourceId,
                    farm);
            }

            if (prioritiseFarmsWithSessions)
            {
                // The Where is lazy, so the session check for each primary farm runs only as this
                // pass reaches it.
                var handledAppAffinity = GetFarmsResourcesHandlingAppAffinity(
                    primaryFarms.Where(SessionExistsForAggregatedFarm), FindAggregatedResourceForIdAndFarm,
                    handledFarms);

                foreach (var wrapper in handledAppAffinity)
                {
                    yield return wrapper;
                }
            }

            // Find all wrappers that make use of app affinity
            var handledPrimaryFarms = GetFarmsResourcesHandlingAppAffinity(
                primaryFarms, FindAggregatedResourceForIdAndFarm, handledFarms);

            foreach (var wrapper in handledPrimaryFarms)
            {
                yield return wrapper;
            }

            // Find all wrappers that are ignored by app affinity
            var notHandledByAppAffinity = GetFarmsResourcesIgnoringAppAffinity(
                farms, FindAggregatedResourceForIdAndFarm, handledFarms);

            foreach (var wrapper in notHandledByAppAffinity)
            {
                yield return wrapper;
            }
        }

        /// <summary>
        /// Marks each farm handled before querying it, so a farm that returns nothing is not
        /// queried again by a later pass. Wrappers with the Secondary keyword are kept until every
        /// farm in the sequence has been processed, then yielded. Example: F1 secondary and F2
        /// plain yield F2 then F1.
        /// </summary>
        private static IEnumerable<ResourceWrapper> GetFarmsResourcesHandlingAppAffinity(
            IEnumerable<string> farms,
            Func<string, ResourceWrapper> farmResourceQuerier,
            HashSet<string> alreadyHandledFarms)
        {
            var resourcesDependentOnAppAffinity = new List<ResourceWrapper>();

            foreach (var farm in farms.Where(f => !alreadyHandledFarms.Contains(f)))
            {
                // The farm is recorded even when the query below returns null.
                alreadyHandledFarms.Add(farm);

                var farmResource = farmResourceQuerier(farm);
                if (farmResource == null)
                {
                    continue;
                }

                if (IsSecondaryResource(farmResource))
                {
                    resourcesDependentOnAppAffinity.Add(farmResource);
                    continue;
                }

                yield return farmResource;
            }

            foreach (var farmResource in resourcesDependentOnAppAffinity)
            {
                yield return farmResource;
            }
        }

        /// <summary>
        /// Yields wrappers in the order of farms with no Secondary reordering. Farms handled by
        /// earlier passes are skipped, and new ones are recorded in the shared set.
        /// </summary>
        private static IEnumerable<ResourceWrapper> GetFarmsResourcesIgnoringAppAffinity(
            IEnumerable<string> farms,
            Func<string, ResourceWrapper> farmResourceQuerier,
            HashSet<string> alreadyHandledFarms)
        {
            foreach (var farm in farms.Where(f => !alreadyHandledFarms.Contains(f)))
            {
                alreadyHandledFarms.Add(farm);

                var resourceWrapper = farmResourceQuerier(farm);
                if (resourceWrapper == null)
                {
                    continue;
                }

                yield return resourceWrapper;
            }
        }

        private static bool IsSecondaryResource(ResourceWrapper resourceWrapper)
        {
            return resourceWrapper.HasKeyword(SecondaryResourceKeyword);
        }

        /// <summary>
        /// Not an iterator: the engine query runs and the counter scope closes at call time. The
        /// Select is deferred, so new wrappers are built on each enumeration.
        /// </summary>
        private static IEnumerable<ResourceWrapper> GetUnaggregatedResources(IRequestWrapper request, string id)
        {
            var resourceIdPair = new QueryRule("Obrotro.Id", QueryOperator.Equals, id);
            var pathKeyValueLockPair = new QueryRule("Obrotro.DisplayPath", QueryOperator.Contains, string.Empty);
            var queryForClientVisibleResourceWithSpecifiedId = new Query(
                Query.QuerySelectType.Resource,
                Query.QuerySourceSelectorType.AllSources,
                resourceIdPair,
                pathKeyValueLockPair);

            IEnumerable<ResourceWrapper> unaggregatedResources;
            using (new FindResourceByIdCounter())
            {
                var wingResult = EnumerateWingResources(request, queryForClientVisibleResourceWithSpecifiedId);
                unaggregatedResources = wingResult.Resources.Select(r => new ResourceWrapper(r));
            }
            return unaggregatedResources;
        }

        /// <summary>
        /// Restricts the query to one farm through ExplicitSources plus a NameOfSource rule holding
        /// only farmName. It returns null when that farm has no matching resource, otherwise one
        /// wrapper over all of the farm's matches.
        /// </summary>
        public static ResourceWrapper FindAggregatedResourceForIdAndFarm(
            IRequestWrapper request,
            string aggregatedId,
            AggregatedResourceId aggregatedResourceId,
            string farmName)
        {
            var aggregationIdPair = new QueryRule("Obrotro.AggregationId", QueryOperator.Equals, aggregatedId);
            var pathKeyValueLockPair = new QueryRule("Obrotro.DisplayPath", QueryOperator.Contains, string.Empty);
            var specificFarmPair = new QueryRule("Obrotro.NameOfSource", QueryOperator.Equals, new[] { farmName });

            var queryParameters = new Query(
                Query.QuerySelectType.Resource,
                Query.QuerySourceSelectorType.ExplicitSources,
                aggregationIdPair,
                pathKeyValueLockPair,
                specificFarmPair);
            
            using (new FindResourceByIdCounter())
            {
                var resources = EnumerateWingResources(request, queryParameters).Resources;
                return resources.IsNullOrEmpty() ? null : new ResourceWrapper(resources);
            }
        }

        /// <summary>
        /// Completed and NoResults both count as success. Waiting and Retry count as unsuccessful,
        /// and any other status becomes Unspecified.
        /// </summary>
        public static EnumerationType ToEnumerationType(this QueryStatus queryStatus)
        {
            if (QueryStatus.Completed.Equals(queryStatus))
            {
                return EnumerationType.EnumerationSuccessful;
            }
            if (QueryStatus.NoResults.Equals(queryStatus))
            {
                return EnumerationType.EnumerationSuccessful;
            }
            if (QueryStatus.Waiting.Equals(queryStatus))
            {
                return EnumerationType.EnumerationUnSuccessful;
            }
            if (QueryStatus.Retry.Equals(queryStatus))
            {
                return EnumerationType.EnumerationUnSuccessful;
            }
            return EnumerationType.Unspecified;
        }

        /// <summary>
        /// Rebuilds the result with the filtered items but keeps the engine's status, so a
        /// Completed status can come with an empty list after filtering. Only SourceIOException is
        /// logged and rethrown as FarmUnavailableException with the original as inner exception;
        /// other exceptions pass through unchanged.
        /// </summary>
        private static QueryResult EnumerateWingResources(IRequestWrapper request, Query query)
        {
            try
            {
                var result = request.Engine.findResources(query, request.Context);

                var items = result.Resources.Where(IsNotIgnoredResourceType).ToArray();
                var newResult = new QueryResult(items, result.Status);
                return newResult;
            }
            catch (SourceIOException ex)
            {
                // Thrown when any farm could not be contacted
                ResourcesLogger.LogNoFarmsAvailableError(ex);
                throw new FarmUnavailableException("Error performing query: ", ex);
            }
        }

        /// <summary>
        /// Only the first resource type is checked, so a resource whose ignored type is not listed
        /// first is kept. A resource with no types gives null, which is not in the list, so it is
        /// kept as well.
        /// </summary>
        private static bool IsNotIgnoredResourceType(Resource resource)
        {
            var resourceType = resource.GetResourceTypes().FirstOrDefault();
            return !ignoredResourceTypes.Contains(resourceType);
        }

        /// <summary>
        /// Matches on Obrotro.Id across all sources, with the same rules GetUnaggregatedResources
        /// builds.
        /// </summary>
        private static Query BuildResourceIdQuery(string id)
        {
            var resourceIdPair = new QueryRule("Obrotro.Id", QueryOperator.Equals, id);
            var pathKeyValueLockPair = new QueryRule("Obrotro.DisplayPath", QueryOperator.Contains, string.Empty);
            var queryForFindingResourceWithId = new Query(
                Query.QuerySelectType.Resource,
                Query.QuerySourceSelectorType.AllSources,
                resourceIdPair,
                pathKeyValueLockPair);

            return queryForFindingResourceWithId;
        }

        /// <summary>
        /// Selects explicit sources; FindResourceById adds the NameOfSource rule that names them.
        /// </summary>
        private static Query BuildFirstAggregatedResourceIdQueryAllFarms(
            string aggregationId,
            string aggregationGroup)
        {
            var queryForFindingResourceWithId = new Query(
                Query.QuerySelectType.Resource,
                Query.QuerySourceSelectorType.ExplicitSources,
                BaseQueryBuilder(aggregationId, aggregationGroup));

            return queryForFindingResourceWithId;
        }

        /// <summary>
        /// Same rules as the AllFarms variant, but searches all sources.
        /// </summary>
        private static Query BuildFirstAggregatedResourceIdQueryBestFarms(
            string aggregationId,
            string aggregationGroup)
        {
            var queryForFindingResourceWithId = new Query(
                Query.QuerySelectType.Resource,
                Query.QuerySourceSelectorType.AllSources,
                BaseQueryBuilder(aggregationId, aggregationGroup));

            return queryForFindingResourceWithId;
        }

        /// <summary>
        /// Builds a new array on each call; the rules match the aggregation id, the aggregation
        /// group and the shared DisplayPath filter.
        /// </summary>
        private static QueryRule[] BaseQueryBuilder(string aggregationId, string aggregationGroup)
        {
            var aggregationIdPair = new QueryRule("Obrotro.AggregationId", QueryOperator.Equals, aggregationId);
            var aggregationGroupPair = new QueryRule("Obrotro.AggregationGroup", QueryOperator.Equals, aggregationGroup);
            var pathKeyValuePair = new QueryRule("Obrotro.DisplayPath", QueryOperator.Contains, string.Empty);

            return new[] { aggregationIdPair, aggregationGroupPair, pathKeyValuePair };
        }
    }
}
