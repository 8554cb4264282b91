/*
 * Turns a WING configuration into one MPS source per farm configuration entry, in list order, all
 * built with the same parameter dictionary. An empty farm list gives an empty collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssourceimpl;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    using Configuration = com.obrotro.wing.config.Configuration;

    public class MpsSourcesFactory : ISourcesFactory
    {
        public Collection<ISource> BuildSources(
                StaticEnvironmentAdaptor env,
                Configuration configuration,
                Dictionary<string, object> sourceParams)
        {
            // Parameters are derived once and shared by every farm's source rather than rebuilt
            // for each farm.
            Dictionary<string, object> farmParams = DsProviderChainBuilder.BuildParameters(sourceParams);

            IEnumerable<ISource> sources = configuration.MPSFarmConfigs.Select(
                farmConfig => BuildSource(configuration, farmConfig, env, farmParams));

            // ToArray runs the Select at once, so every source is created inside this call and not
            // later when the collection is read.
            return new Collection<ISource>(sources.ToArray());
        }

        private static ISource BuildSource(
            Configuration configuration,
            MPSFarmConfig farmConfig,
            StaticEnvironmentAdaptor env,
            Dictionary<string, object> farmParams)
        {
            // A new factory is made for each farm.
            var factory = new MPSSourceImplFactory();
            var source = factory.createMPSSource(env, farmConfig, configuration, farmParams);
            return source;
        }
    }
}
