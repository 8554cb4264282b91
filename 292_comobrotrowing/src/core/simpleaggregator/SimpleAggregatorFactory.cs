using System;
using System.Collections.Generic;
using com.obrotro.wing.config;
using com.obrotro.wing;
using System.Linq;

namespace com.obrotro.wing.core.simpleaggregator
{
	/// <summary>
	/// Factory class which manufactures the SimpleAggregaotr 
	/// </summary>
	public class SimpleAggregatorFactory : IAggregatorFactory
	{
		#region IAggregatorFactory Members

		/// <summary>
		/// Creates SimpleAggregator which queries all the available sources in serial fashion.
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
			// The list is copied once here, so later changes to the caller's enumerable do not
			// affect the aggregator.
			var aggregator = new SimpleAggregator(sources.ToList()) { MultiFarmAuthenticationMode = glbCntx.MultiFarmAuthenticationMode };
			return aggregator;
		}
		#endregion
	}
}
