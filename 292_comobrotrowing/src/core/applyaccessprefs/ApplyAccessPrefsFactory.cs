using System.Collections.Generic;
using com.obrotro.wing.config;
using com.obrotro.wing;

namespace com.obrotro.wing.core.applyaccessprefs
{
	/// <summary>
	/// Factory class which manufactures the <code>ApplyAccessPrefs</code> Transformer.
	/// </summary>
	public class ApplyAccessPrefsFactory : ITransformerFactory
	{
		#region ITransformerFactory Members

		/// <summary>
		/// Creates a Tranformer from the given arguments.  Will never return null.
		/// </summary>
		/// <param name="staticEnv">the transformer's static environment Adaptor</param>
		/// <param name="source">the wrapped source</param>
		/// <param name="configuration">the Adaptor that provides access to the global configuration</param>
		/// <param name="parameters">any additional parameters for this transformer</param>
		/// <returns>a non-null Provider</returns>
		public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source,
			Configuration configuration, Dictionary<string, object> parameters)
		{
			// This never returns null. A null source throws ArgumentNullException in the
			// constructor. The other arguments are ignored.
			return new ApplyAccessPrefs(source);
		}

		#endregion
	}
}
