/*
 * Wraps the launch of each launchable resource from the source in a CRPLaunch. Each wrapper
 * receives the routing policy, the global configuration and one STA client shared by all launches
 * from this instance. The client is built once in the constructor from the network settings in the
 * global configuration, through a replaceable static factory, and released in Dispose.
 */
namespace com.obrotro.wing.core.connectionroutingprovider
{
using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.types;
using System.CodeDom.Compiler;
using com.obrotro.wing.core.xmlclient;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging;
using InternalAPI.MPSSourceApi;

public class ConnectionRoutingProvider: ITransformer 
{

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p">  Must not be null. </param>
        public ConnectionRoutingProvider(IProvider p, 
                                         ConnectionRoutingPolicy crp,
                                         GlobalConfiguration gc,
                                         StaticEnvironmentAdaptor env)
        {
            // The StaticEnvironmentAdaptor is not checked here; it is only passed on to IOConfig
            // and the factory.
            if (p == null) { throw new ArgumentNullException("p"); }
            if (crp == null) { throw new ArgumentNullException("crp"); }
            if (gc == null) { throw new ArgumentNullException("gc"); }
            
            provider = p;
            policy = crp;
            globalConf = gc;
			// Timeouts, request limit and socket pooling settings all come from the global
			// configuration.
			IOConfig ioconfig = new IOConfig(gc.NetworkTimeoutMillis, gc.NetworkConnectTimeoutMillis,
											 gc.RequestLimitCount, gc.SocketPooling, gc.NumberOfPooledSockets, env);
			// StaClientFactory is a public settable static, so a replacement affects every
			// instance constructed after it is set.
			staclient = StaClientFactory(ioconfig, env);
        }

        /// <summary>
        /// Wraps the launch of every resource found by the source so that the 
        ///           connection routing policy is evaluated at launch time.  
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="env">The env.</param>
        /// <returns>A QueryResult.</returns>
        public QueryResult findResources(Query query, Context env)
        {   
            // Resources are modified in place and the source's own result object is returned.
            var result = Source.findResources(query, env);
            
            foreach (Resource resource in result.Resources)
            {
                var mpsLaunch = resource.GetLaunch();
                // Resources without a launch are left untouched.
                if (mpsLaunch != null)
                {
                    resource.SetLaunch(new CRPLaunch(mpsLaunch, policy, globalConf, staclient));
                    
                }
            }
            return result;
        }

        public IProvider Source
        {
            get { return provider; }
        }

        #region Private fields
        private readonly IProvider provider;

        private readonly ConnectionRoutingPolicy policy;

        private readonly GlobalConfiguration globalConf;

        private STAClient staclient;
        #endregion

		public void Dispose()
		{
			// Setting the field to null makes a second Dispose a no-op; CRPLaunch objects created
			// earlier still hold their own reference to the client.
			if (staclient != null)
			{
				staclient.dispose();
				staclient = null;
			}
		}

		public static Func<IOConfig, StaticEnvironmentAdaptor, STAClient> StaClientFactory { get; set; }

		/// <summary>
		/// Ensures the default factory is in place before any instance is constructed.
		/// </summary>
		static ConnectionRoutingProvider()
		{
			ResetStaClientFactory();
		}

		/// <summary>
		/// Restores the default after a replacement factory was installed.
		/// </summary>
		public static void ResetStaClientFactory()
		{
			StaClientFactory = DefaultStaClientFactory;
		}

		/// <summary>
		/// The default factory ignores the static environment argument.
		/// </summary>
		private static STAClient DefaultStaClientFactory(IOConfig ioConfig, StaticEnvironmentAdaptor staticEnv)
		{
			return new STAClientImpl(ioConfig);
		}
    }

	public class ConnectionRoutingProviderFactory : ITransformerFactory
	{
		public virtual ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, 
													  com.obrotro.wing.config.Configuration configuration, 
													  Dictionary<String, dynamic> parameters) 
		{
			// The DMZ routing policy from configuration serves as this provider's connection
			// routing policy.
			return new ConnectionRoutingProvider(source, 
											configuration.DMZRoutingPolicy,	
											configuration.GlobalConfig,
											staticEnv);
		}
	}
} 
