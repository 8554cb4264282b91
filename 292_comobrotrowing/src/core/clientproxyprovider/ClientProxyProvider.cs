namespace com.obrotro.wing.core.clientproxyprovider
{
using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;
using InternalAPI.MPSSourceApi;


    /// <summary>
    /// Wraps the launch of each resource from the source so that a remote launch carries the client
    /// proxy chosen by the policy.
    /// </summary>
    public class ClientProxyProvider : ITransformer { 
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">  Must not be null. </param>
        public ClientProxyProvider(IProvider p, ClientProxyPolicy cpp, GlobalConfiguration gc)
        {
            // All three arguments are required because every wrapped launch uses the policy and
            // the global configuration.
            if (p == null || cpp == null || gc == null) 
            {
                throw new ArgumentException("ClientProxyProvider: Argument cannot be null");
            }
            _provider = p;
            policy = cpp;
            globalConf = gc;
        }
     
        /// <summary>
        /// Performs a constrained query.
        /// </summary>
        /// <param name="query">         A list of "required" constraints for the query.  
        ///                              This method must return an object that satisfies
        ///                              every constraint in the query.  The query object
        ///                              also contains the name attribute used to retrieve
        ///                              resources by name.  The constraints may be null,
        ///                              in which case all resources are returned.
        ///                              </param>
        /// <param name="env">           The user context </param>
        /// <returns>     A query result, as a set of resources and a status.</returns>
        public QueryResult findResources(Query query, Context env){
			// The source's result is changed in place and returned as is, so the resources it
			// holds gain the wrapped launch.
			var resources = Source.findResources(query, env);
			foreach (Resource resource in resources.Resources) {
				var mpsLaunch = resource.GetLaunch();
				// Resources without a launch are left unchanged.
				if (mpsLaunch != null)
				{
					resource.SetLaunch(new CPPLaunch(mpsLaunch, policy, globalConf));
				}
			}
			return resources;

        }
        public IProvider Source
        {
            get { return _provider; }
        }
        #region Private helper
        private readonly IProvider _provider;
        private readonly ClientProxyPolicy policy;
        private readonly GlobalConfiguration globalConf;
        #endregion
		public void Dispose()
		{
		}
    }
	
	/// <summary>
	/// Proxy policy and global settings come from the configuration; the parameters are not used.
	/// </summary>
	public class ClientProxyProviderFactory : ITransformerFactory {
		public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, com.obrotro.wing.config.Configuration configuration, System.Collections.Generic.Dictionary<String, dynamic> parameters) {
			return new ClientProxyProvider(source,
											configuration.ClientProxyPolicy,
											configuration.GlobalConfig);
		}
	}
} 
