using System;
using System.Collections.Generic;
using System.Linq;
using PublicAPI.coreapi;
using Obrotro.DeliveryServices.CoreUtilities;
using Query = com.obrotro.wing.core.Query;

namespace com.obrotro.wing.core.simpleaggregator
{
    /// <summary>
    /// For each grouping, yields one best result per primary farm collection. Backup farms are
    /// tried only when no primary collection produced a non-failed result.
    /// </summary>
    public class BestFarmCursor : IFarmCursor
    {
        private const string SecondaryResourceKeyword = "Secondary";
        private const string PrimaryResourceKeyword = "Primary";

        private readonly List<AggregationGrouping> aggregationGroupings;
        private readonly Func<int, int> randomNumberGenerator;
        private readonly Query.QuerySelectType queryType;

        public BestFarmCursor(List<AggregationGrouping> aggregationGroupings,
            Func<int, int> randomNumberGenerator = null,
            Query.QuerySelectType queryType = Query.QuerySelectType.Launch)
        {
            if (aggregationGroupings == null)
            {
                throw new ArgumentNullException("aggregationGroupings");
            }

            this.aggregationGroupings = aggregationGroupings;
            // Callers may pass their own generator to make the random farm order repeatable.
            this.randomNumberGenerator = randomNumberGenerator ?? new Func<int, int>(Utilities.RandomUtilities.GetRandom);
            this.queryType = queryType;
        }

        public IEnumerable<EnumerationResultEx> GetResults(Func<IProvider, EnumerationResultEx> farmQuerier)
        {
            // Lazy: farms in a grouping are queried only when enumeration reaches that grouping.
            return aggregationGroupings.SelectMany(ag => GetGroupingResults(ag, farmQuerier));
        }

        private IEnumerable<EnumerationResultEx> GetGroupingResults(AggregationGrouping currentGrouping, Func<IProvider, EnumerationResultEx> farmQuerier)
        {
            var anyOnline = false;
            EnumerationResultEx potentialBest = null;

            foreach (var pfc in currentGrouping.PrimaryFarmCollections)
            {
                var pfcResult = GetBestResult(pfc, farmQuerier);
                if (pfcResult != null)
                {
                    // Failed results are still yielded; only a non-failed result suppresses the
                    // backup farms.
                    anyOnline = anyOnline || (!pfcResult.IsFailed);

                    // Every query type but Select yields each primary result as it comes.
                    if (queryType != Query.QuerySelectType.Select)
                    {
                        yield return pfcResult;
                    }
                    // From a select standpoint, we don't want to stop if the Farm returns a resource but we don't
                    // want to return the same Resource back multiple times (eg, the primary AND the secondary)
                    else
                    {
                        // Secondary results are held back. Only the last one seen survives and is
                        // yielded after the loop; earlier ones are dropped with IsBestResult left
                        // false.
                        if (IsSecondaryResource(pfcResult))
                        {
                            // Primary will have been provided if it is succesful (which it would have been to get here)
                            pfcResult.IsBestResult = false;
                            potentialBest = pfcResult;
                        }
                        else
                        {
                            yield return pfcResult;
                        }
                    }
                }
            }

            // if we are in select mode and an iteration returned a secondary, we should return the potentialBest
            if (potentialBest != null)
            {
                potentialBest.IsBestResult = true;
                yield return potentialBest;
            }

            //If there's even one online PFC we won't check the backups.
            if (anyOnline || currentGrouping.BackupFarms == null)
            {
                yield break;
            }

            var bfcResult = GetBestResult(currentGrouping.BackupFarms, farmQuerier);
            if (bfcResult != null)
            {
                yield return bfcResult;
            }
        }

        /// <summary>
        /// Only the first resource's keyword decides this.
        /// </summary>
        private static bool IsSecondaryResource(EnumerationResultEx primaryResult)
        {
            return primaryResult.FarmResources != null && primaryResult.FarmResources.Any() &&
                primaryResult.FarmResources.First().HasKeyword(SecondaryResourceKeyword);
        }

        private EnumerationResultEx GetBestResult(FarmsCollection farmsCollection, Func<IProvider, EnumerationResultEx> farmQuerier)
        {
            var orderedFarms = GetOrderedFarms(farmsCollection);

            // Querying stops once a farm returns a non-failed result, so later farms in the
            // collection are never contacted.
            var results = orderedFarms.Select(farmQuerier).TakeUntil(result => !result.IsFailed).ToList();

            // Try to find the first succesful result, otherwise use the first SourceError, 
            // otherwise use a bind farm, otherwise use the first result. Make sure that FirstOrDefault is never okay,
            // we should always return a result.
            var bestResult = results.FirstOrDefault(result => !result.IsFailed) 
                ?? results.FirstOrDefault(result => result.SourceError != null)
                ?? results.FirstOrDefault(result => result.IsBoundFarm) 
                ?? results.FirstOrDefault();

            return bestResult;
        }

        /// Returns the Farms from the FarmsCollection ordered by the Load Balance Mode. 
        private IEnumerable<IProvider> GetOrderedFarms(FarmsCollection farmsCollection)
        {
            // ParallelRandom reshuffles on every call. Every other mode keeps the configured
            // order.
            switch (farmsCollection.LoadBalanceMode)
            {
                case LoadBalanceMode.ParallelRandom: // Random
                    return Utilities.RandomUtilities.GetInRandomOrder(farmsCollection.Farms, randomNumberGenerator);
                case LoadBalanceMode.SerialSequential: // SequentialFailover
                default:
                    return farmsCollection.Farms;
            }
        }
    }
}
