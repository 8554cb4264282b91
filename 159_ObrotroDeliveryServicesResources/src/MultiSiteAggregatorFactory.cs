/*
 * Builds a MultiSiteAggregator by reading the equivalent farm sets from the parameters dictionary
 * and turning them, with the sources, into aggregation groupings. It then copies the global
 * multi-farm authentication mode onto the aggregator.
 */
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.simpleaggregator;
using PublicAPI.coreapi;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
// Instantiation of this class is via reflection
    // ReSharper disable UnusedMember.Global
    public class MultiSiteAggregatorFactory : IAggregatorFactory
    // ReSharper restore UnusedMember.Global
    {
        public IAggregator CreateAggregator(StaticEnvironmentAdaptor staticEnv, IEnumerable<IProvider> sources, com.obrotro.wing.config.Configuration configuration, Dictionary<string, object> parameters)
        {
            // A value that is not such a sequence becomes null through as, and null makes
            // BuildAggregationGroupings create one default grouping per source; unknown or
            // duplicate farm names throw ConfigurationErrorsException from there.
            IEnumerable<EquivalentFarmSetElement> farmSets = parameters.GetOrDefault(ProviderChainKeys.EquivalentFarmSetsKey) as IEnumerable<EquivalentFarmSetElement>;
            List<AggregationGrouping> groupings = AggregationGroupingUtilities.BuildAggregationGroupings(sources, farmSets);
            return new MultiSiteAggregator(groupings)
            {
                MultiFarmAuthenticationMode = configuration.GlobalConfig.MultiFarmAuthenticationMode
            };
        }
    }
}
