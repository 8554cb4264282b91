using System;
using InternalAPI.MPSSourceApi;

namespace com.obrotro.wing.core.applyaccessprefs
{
	/// <summary>
	/// Transformer that applies the user's AccessPrefs to mutate the launch configuration
	/// of all resources returned by the wrapped source.
	/// </summary>
	public class ApplyAccessPrefs : ITransformer
	{
		private readonly IProvider _provider;

		/// <summary>
		/// Creates an <code>ApplyAccessPrefs</code> Transformer.
		/// </summary>
		/// <param name="provider">the Provider wrapped by this Transformer</param>
		public ApplyAccessPrefs(IProvider provider)
		{
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}
			_provider = provider;
		}

		/// <summary>
		/// Retrieves application resources from the source, and replaces their launch
		/// configurations with launch configurations that have consumed the user's
		/// <code>AccessPrefs</code> values.
		/// </summary>
		/// <param name="query">a Query for application resources</param>
		/// <param name="env">the evaluated User Context for which to find application
		///               resources</param>
		/// <returns>a QueryResult containing the results of the query.</returns>
		public QueryResult findResources(Query query, Context env)
		{
			// A null result from the source would throw here. This is unlike
			// BandwidthControlProvider, which checks for null.
			var result = Source.findResources(query, env);
			foreach (var resource in result.Resources)
			{
				// Resources without a launch are left as they are. Every other resource gets its
				// launch replaced in place in the same result.
				var mpsBehaviourLaunch = resource.GetLaunch();
				if (mpsBehaviourLaunch != null)
				{
					resource.SetLaunch(new AAPLaunch(mpsBehaviourLaunch));
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the Provider wrapped by this <code>ApplyAccessPrefs</code>.
		/// </summary>
		/// <returns>the wrapped Provider</returns>
		public IProvider Source
		{
			get { return _provider; }
		}

		/// <summary>
		/// Releases any resources being used by this Provider. Currently does not no anything.
		/// </summary>
		public void Dispose()
		{}
	} // ApplyAccessPrefs
} // namespace com.obrotro.wing.core.applyaccessprefs
