using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.types;
using System.Linq;

namespace com.obrotro.wing.core.simpleaggregator
{
	/// <summary>
	/// Factory class to manufacture the SimpleParallelAggregator instance.
	/// </summary>
	public class SimpleParallelAggregatorFactory : IAggregatorFactory
	{
		#region IAggregatorFactory Members

		/// <summary>
		/// creates SimpleParallelAggregator which queries all the available sources in parallel.
		/// </summary>
		/// <param name="staticEnv">Static Environment Provider</param>
		/// <param name="sources">Xml Services</param>
		/// <param name="configuration">Config Adaptor</param>
		/// <param name="parameters">any additional parameters for factory</param>
		/// <returns>IAggregator</returns>
		public IAggregator CreateAggregator(StaticEnvironmentAdaptor staticEnv, IEnumerable<IProvider> sources, Configuration configuration, Dictionary<string, object> parameters)
		{
			// The configuration and its GlobalConfig must be non-null. staticEnv and parameters
			// are unused.
			var glbCntx = configuration.GlobalConfig;
			// A copy of sources is made. The authentication mode is taken from global
			// configuration.
			var aggregator = new SimpleParallelAggregator(sources.ToList()) { MultiFarmAuthenticationMode = glbCntx.MultiFarmAuthenticationMode};
			return aggregator;
		}
		#endregion
	}
}
