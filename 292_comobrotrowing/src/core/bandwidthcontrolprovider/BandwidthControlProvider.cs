using System;
using InternalAPI.MPSSourceApi;

namespace com.obrotro.wing.core.bandwidthcontrolprovider
{
	/// <summary>
	/// Bandwidth Control Provider does the following tasks
	/// a) Queries for all the resoures from the underlying provider
	/// b) Replaces all the launch intergace of the app resources and overrides
	/// with BCP Launch
	/// </summary>
	public class BandwidthControlProvider : ITransformer
	{
		private readonly IProvider _provider;

        /// <summary>
        /// Creates an <code>BandwidthControlProvider</code> Transformer.
        /// </summary>
        /// <param name="provider">the Provider wrapped by this Transformer</param>
        public BandwidthControlProvider(IProvider provider)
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
		/// bandwidth profile.
		/// </summary>
		/// <param name="query">a Query for application resources</param>
		/// <param name="env">the evaluated User Context for which to find application
		///               resources</param>
		/// <returns>a QueryResult containing the results of the query.</returns>
		public QueryResult findResources(Query query, Context env)
		{
			var result = Source.findResources(query, env);
			// A null result is passed through unchanged.
			if (result != null)
			{
				foreach (var resource in result.Resources)
				{
					var mpsBehaviourLaunch = resource.GetLaunch();
					if (mpsBehaviourLaunch != null)
					{
						// Each call wraps the resource's current launch again, so wrapping the
						// same resources twice nests two BCPLaunch layers.
						resource.SetLaunch(new BCPLaunch(mpsBehaviourLaunch));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the Provider wrapped by this <code>BandwidthControlProvider</code>.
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
		{ }
	} // BandwidthControlProvider
}
