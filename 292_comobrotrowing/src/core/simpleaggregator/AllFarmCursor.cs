/*
 * Lists every farm of the given groupings, primaries first and backups after, and queries all of
 * them rather than choosing among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PublicAPI.coreapi;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.simpleaggregator
{
    public class AllFarmCursor : IFarmCursor
    {
        private readonly List<IProvider> sources;

        public AllFarmCursor(IEnumerable<AggregationGrouping> aggregationGroupings)
        {
            if (aggregationGroupings == null)
            {
                throw new ArgumentNullException("aggregationGroupings");
            }

            var primaryFarms = aggregationGroupings
                .SelectMany(ag => ag.PrimaryFarmCollections.SelectMany(GetFarms))
                .ToList();

            // Unlike primaries, backup farms from all groupings pass through
            // DistinctPreservingOrder before being appended after every primary farm.
            var backupFarms = aggregationGroupings
                .SelectMany(efs => GetFarms(efs.BackupFarms))
                .DistinctPreservingOrder()
                .ToList();

            sources = primaryFarms.Concat(backupFarms).ToList();
        }

        /// <summary>
        /// A null collection counts as empty, so a grouping without backups adds nothing.
        /// </summary>
        private static IEnumerable<IProvider> GetFarms(FarmsCollection farmsCollection)
        {
            if (farmsCollection == null)
            {
                return Enumerable.Empty<IProvider>();
            }
            return farmsCollection.Farms;
        }

        public IEnumerable<EnumerationResultEx> GetResults(Func<IProvider, EnumerationResultEx> farmQuerier)
        {
            // Deferred: farmQuerier runs for each farm only as results are enumerated, and again
            // on every new enumeration.
            return sources.Select(farmQuerier);
        }
    }
}
