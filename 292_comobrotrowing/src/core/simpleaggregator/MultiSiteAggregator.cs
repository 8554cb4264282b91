using Obrotro.DeliveryServices.WingImpl.Adaptors;

using com.obrotro.wing.radeimpl;
using com.obrotro.wing.util;
using System;
using System.Collections.Generic;
using System.Linq;
using PublicAPI.coreapi;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.simpleaggregator
{
    /// <summary>
    /// Merges per-farm enumeration results into one query result, stopping early when the query
    /// asks only for the best match.
    /// </summary>
    public class MultiSiteAggregator : IAggregator
    {
        /// <summary>
        /// The index of the primary farm in farms list for simple aggregation object.
        /// </summary>
        public const int PrimaryFarmIndex = 0;

        /// <summary>
        /// The maximum supported resources to be returned. Simple Aggregation shouldn't return a list longer than MaximumSupportedResources in any case.
        /// </summary>
        public const int MaximumSupportedResources = 1000000;

        /// <summary>
        /// A List of <see cref="AggregationGrouping"/> instances returned from the configuration system.
        /// </summary>
        private readonly List<AggregationGrouping> aggregationGroupings;


        /// <summary>
        /// Initializes a new instance of the <see cref="MultiSiteAggregator"/> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">when a null 
        /// <param name="aggregationGroupings"/>
        /// is passed in.</exception>
        /// <param name="aggregationGroupings">The aggregation groupings.</param>
        public MultiSiteAggregator(List<AggregationGrouping> aggregationGroupings)
        {
            if (aggregationGroupings == null)
            {
                throw new ArgumentNullException("aggregationGroupings");
            }

            // Used for behavior when primary farms aren't available
            this.aggregationGroupings = aggregationGroupings;

            // Primary farms come first and duplicates are dropped keeping first occurrence, so a
            // farm listed in several groupings is queried once in its earliest position.
            var primaryFarms = aggregationGroupings.SelectMany(ag =>
                                                ag.PrimaryFarmCollections.SelectMany(fc => fc.Farms))
                                        .DistinctPreservingOrder()
                                        .ToList();
            var backupFarms = aggregationGroupings.Where(ag => ag.BackupFarms != null)
                                        .SelectMany(ag => ag.BackupFarms.Farms)
                                        .DistinctPreservingOrder()
                                        .ToList();
            // Backups follow primaries; a farm in both lists appears twice here because only each
            // half is de-duplicated.
            Sources = primaryFarms.Concat(backupFarms).ToList();
        }

        public List<IProvider> Sources
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the multi farm authentication mode.
        /// </summary>
        public com.obrotro.wing.types.MultiFarmAuthMode MultiFarmAuthenticationMode { get; set; }

        /// <summary>
        /// Finds resources.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="env">The env.</param>
        /// <returns>successful query returns status and list of resources</returns>
        public QueryResult findResources(Query query, Context env)
        {
            Func<IProvider, EnumerationResultEx> farmQuerier = provider => FindResourceSingleFarm(provider, query, env);

            // GetFarmsResults returns a materialized list, so the repeated enumerations below do
            // not query the farms again.
            var resultStream = GetFarmsResults(query, farmQuerier);

            var authoratativeFilteredList = resultStream
                .Where(result => !result.IsFailed)
                .SelectMany(result => result.FarmResources);

            // SelectBestOnly caps the result at 1; otherwise the cap is MaximumSupportedResources.
            int maximumLength = (query.SelectType == Query.QuerySelectType.SelectBestOnly) ? 1 : MaximumSupportedResources;
            var clippedResources = authoratativeFilteredList.Take(maximumLength).ToList();
            // Hitting the cap returns at once with the default status, skipping error reporting
            // even if some farms failed.
            if (clippedResources.Count == maximumLength)
            {
                return new QueryResult(clippedResources);
            }

            PerfTimer.record("SimpleAggregator(Complete)");

            // Fatal errors are raised only when the cap was not reached; every one is logged but
            // only the first is thrown.
            var fatalErrors = resultStream.SelectIgnoringNulls(r => r.FatalError).ToList();
            if (fatalErrors.Count > 0)
            {
                fatalErrors.ForEach(ex => WingTraceHelper.Tracer.WriteError(
                    "Exception encountered while enumerating resources : {0}", ex));

                throw fatalErrors[0];
            }

            // Source-unavailable and IO checks apply only when at least one result came from a
            // bound farm.
            if (resultStream.Any(x => x.IsBoundFarm))
            {
                var sourceError = resultStream.SelectIgnoringNulls(r => r.SourceError).FirstOrDefault();

                // Unavailable is tested before failed, so an all-unavailable set reports
                // SourceUnavailableException rather than SourceIOException.
                if (resultStream.All(x => x.IsUnavailable))
                {
                    throw new SourceUnavailableException("No sources returned a result", sourceError);
                }

                if (resultStream.All(x => x.IsFailed))
                {
                    throw new SourceIOException("No XML services available.", sourceError);
                }
            }

            // The best status from any of the IProvider objects is used.
            QueryStatus status = resultStream.Select(res => res.Status).Concat(new[] { QueryStatus.Successful }).Max();

            var queryResult = new QueryResult(clippedResources, status);
            return queryResult;
        }

        private IEnumerable<EnumerationResultEx> GetFarmsResults(Query query,
            Func<IProvider, EnumerationResultEx> farmQuerier)
        {
            IFarmCursor cursor = GetFarmCursor(query);

            // Stop early only after 1 resource if SelectBestOnly, otherwise read all farms
            int maximumResults = query.SelectType == Query.QuerySelectType.SelectBestOnly
                            ? 1
                            : int.MaxValue;

            var totalResources = 0;
            var resultList = new List<EnumerationResultEx>();
            // Results are consumed in cursor order; once the running count reaches the limit,
            // reading stops only if some result so far is a best result.
            foreach (var result in cursor.GetResults(farmQuerier))
            {
                resultList.Add(result);

                // A null resource list counts as zero so failed farms don't break the running
                // total.
                var resultsFromThisFarm = result.FarmResources != null
                                  ? result.FarmResources.Count// Some farms might have zero resources or failed	
                                  : 0;				// so we need to handle null farm resources.	

                totalResources = totalResources + resultsFromThisFarm;

                // we keep looping until we have enough resources, or read from a mandatory farm
                if (totalResources >= maximumResults)
                {
                    if (resultList.Exists(res => res.IsBestResult))
                    {
                        break;
                    }
                }
            }

            return resultList;
        }

        private IFarmCursor GetFarmCursor(Query query)
        {
            // Any selector other than AllSources goes through BestFarmCursor, which is given the
            // select type.
            if (query.SourceSelectorType != Query.QuerySourceSelectorType.AllSources)
            {
                var cursor = new BestFarmCursor(aggregationGroupings, null, query.SelectType);
                return cursor;
            }
            else
            {
                return new AllFarmCursor(aggregationGroupings);
            }
        }

        /// <summary>
        /// Queries a single farm for <see cref="Query"/>.
        /// </summary>
        /// <param name="provider">The farm to resolve the query against.</param>
        /// <param name="query">The query.</param>
        /// <param name="env">The Context</param>
        /// <returns></returns>
        private static EnumerationResultEx FindResourceSingleFarm(IProvider provider, Query query, Context env)
        {
            try
            {
                var provResult = provider.findResources(query, env);

                // Error status or null resources produce an empty list, so a failing farm still
                // contributes a non-null FarmResources.
                var filteredResult = provResult.Status != QueryStatus.Error && provResult.Resources != null
                                        ? query.filter(provResult.Resources)
                                        : new List<Resource>();

                return EnumerationResultEx.CreateSuccessfulResult(filteredResult, provResult.Status);
            }
            catch (SourceIOException ex)
            {
                // We catch XmlServiceException thrown by IEnumerable and flag these as problematic XML Data Sources so that they're not checked again
                return EnumerationResultEx.CreateSourceErrorResult(ex);
            }
            catch (Exception ex)
            {
                // this exception is fatal and should be bubbled up and breakout of whole stream enumeration
                return EnumerationResultEx.CreateFatalErrorResult(ex);
            }
        }

        public void Dispose()		{		}
    }
}
