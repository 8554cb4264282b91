/*
 * Checks MultiSiteAggregator and the per-farm sources against StandInFarm instances on loopback
 * addresses. Aggregator builds one configuration that lists every farm. From it, it builds one
 * grouping per farm, each with a single primary source and an empty backup collection.
 * StandInFarm.Source is called with n running from 1 to the number of farms. The tests compare
 * resource ids, the query status and the aggregation ids.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.core;
using com.obrotro.wing.core.simpleaggregator;
using PublicAPI.coreapi;
using Xunit;

namespace Wing.Tests
{
    public class AggregatorTests
    {
        [Fact]
        public void MergesTheResourcesOfSeveralFarms()
        {
            using (var farm1 = new StandInFarm())
            using (var farm2 = new StandInFarm())
            {
                // Both farms answer, so the two applications of each farm appear. The ids are
                // sorted because the aggregator's order is not asserted.
                QueryResult result = Aggregator(farm1.Address, farm2.Address).findResources(StandInFarm.Applications, new UserContext(StandInFarm.Alice()));

                Assert.Equal(new[] { "Farm1.Calculator", "Farm1.Notepad", "Farm2.Calculator", "Farm2.Notepad" }, result.Resources.Select(r => r.GetId()).OrderBy(id => id));
                Assert.Equal(QueryStatus.FULL, result.Status);
            }
        }

        [Fact]
        public void AFarmThatDoesNotAnswerLeavesTheOthersResourcesAndAPartialStatus()
        {
            using (var farm2 = new StandInFarm())
            {
                // The freed port has no listener, so the first farm cannot be reached. The second
                // farm's resources still come back, and the status is PARTIAL_TEMPORARY rather
                // than FULL.
                QueryResult result = Aggregator("127.0.0.1:" + StandInFarm.FreePort(), farm2.Address).findResources(StandInFarm.Applications, new UserContext(StandInFarm.Alice()));

                Assert.Equal(new[] { "Farm2.Calculator", "Farm2.Notepad" }, result.Resources.Select(r => r.GetId()).OrderBy(id => id));
                Assert.Equal(QueryStatus.PARTIAL_TEMPORARY, result.Status);
            }
        }

        [Fact]
        public void ABestOnlyQueryOfExplicitSourcesGivesThePrimaryFarmsResource()
        {
            using (var farm = new StandInFarm())
            {
                // Selecting only the best resource from explicit sources, under the Applications
                // rules, leaves a single resource, although the farm offers two applications.
                var query = new Query(Query.QuerySelectType.SelectBestOnly, Query.QuerySourceSelectorType.ExplicitSources, StandInFarm.Applications.Rules);

                QueryResult result = Aggregator(farm.Address).findResources(query, new UserContext(StandInFarm.Alice()));

                Assert.Single(result.Resources);
            }
        }

        [Fact]
        public void AFarmInAnAggregationGroupGivesItsResourcesTheGroupFolderAndNameId()
        {
            using (var farm = new StandInFarm())
            {
                var configuration = StandInFarm.Configuration(farm.Address);
                // The AggregationGroup is set before the source is built from this configuration,
                // so the group shapes the ids of its resources.
                configuration.MPSFarmConfigs[0].AggregationGroup = "Main";

                Resource notepad = StandInFarm.Source(configuration).findResources(StandInFarm.Applications, new UserContext(StandInFarm.Alice()))
                    .Resources.Single(r => r.GetDisplayName() == "Notepad");

                // The aggregation id is formed from the group, the resource's display path and its
                // display name.
                Assert.Equal(AggregatedResourceId.Format("Main", notepad.GetDisplayPath(), "Notepad"), notepad.GetAggregationId());
            }
        }

        /// <summary>
        /// The store's aggregator over one source per farm, each farm a grouping of its own.
        /// </summary>
        private static MultiSiteAggregator Aggregator(params string[] farms)
        {
            var configuration = StandInFarm.Configuration(farms);
            // Range starts at 1, so the n passed to Source runs from 1 to the number of farms.
            var groupings = Enumerable.Range(1, farms.Length).Select(n => new AggregationGrouping
            {
                PrimaryFarmCollections = new List<FarmsCollection> { new FarmsCollection { Farms = new List<IProvider> { StandInFarm.Source(configuration, n) } } },
                BackupFarms = new FarmsCollection { Farms = new List<IProvider>() }
            });
            return new MultiSiteAggregator(groupings.ToList());
        }
    }
}
