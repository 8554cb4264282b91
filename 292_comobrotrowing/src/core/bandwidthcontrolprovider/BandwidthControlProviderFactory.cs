using System.Collections.Generic;
using com.obrotro.wing.config;
using com.obrotro.wing;

namespace com.obrotro.wing.core.bandwidthcontrolprovider
{
	/// <summary>
	/// Factory class which manufactures the BandwidthControlProvider
	/// </summary>
	public class BandwidthControlProviderFactory : ITransformerFactory
	{
		#region ITransformerFactory Members

		/// <summary>
		/// CreateTransformer creates BandwidthControlProvider instance which consumes
		/// user's BandwidthProfile and applies to the wrapped Provider
		/// </summary>
		/// <param name="staticEnv">the transformer's static environment Adaptor</param>
		/// <param name="source">the wrapped source</param>
		/// <param name="configuration">the Adaptor that provides access to the global configuration</param>
		/// <param name="parameters">any additional parameters for this transformer</param>
		/// <returns></returns>
		public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source,
			Configuration configuration, Dictionary<string, object> parameters)
		{
			// A null source throws ArgumentNullException. The other arguments are ignored.
			return new BandwidthControlProvider(source);
		}

		#endregion
	}
}
