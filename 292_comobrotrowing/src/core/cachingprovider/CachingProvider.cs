/*
 * Caches query results from the wrapped provider in a per-context cache, chosen by this instance's
 * cache type and keyed by its own instance id. Because each instance's entry is separate, two
 * caching providers sharing one context cache never read each other's results. On a miss, the
 * source is queried and its result stored. Every call, hit or miss, returns a fresh QueryResult
 * whose resources are each wrapped in a new ResourceShield.
 */
namespace com.obrotro.wing.core.cachingprovider{
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.util;
using String = System.String;
using System.Threading;
using System.CodeDom.Compiler;
using Obrotro.DeliveryServices.CoreUtilities;

	public class CachingProvider : ITransformer {

		private string cacheId;
		
		public CachingProvider(IProvider provider, CacheType cacheType) {

			
			
			if (provider == null) {
				throw new System.ArgumentException("CachingProvider ctor: provider cannot be null");
			}
			if (cacheType == null) {
				throw new System.ArgumentException("CachingProvider ctor: cacheType cannot be null");
			}
			this.cacheType = cacheType;
			// Interlocked.Increment gives each instance a distinct id even when instances are
			// built concurrently; the first gets suffix 1, the second 2, and so on.
			this.cacheId = GetNextInstanceId();
			source = provider;
		}
	
		public QueryResult findResources(Query query, Context env) {
			var querycache = getQueryCache(env);

			QueryResult queryResult;
			querycache.TryGetValue(query, out queryResult);
			PerfTimer.record("CacheProvider.findResources(Queried cache)");
			if (queryResult == null) {
				queryResult = Source.findResources(query, env);	
				PerfTimer.record("CacheProvider.findResources(CACHE MISS - Search done)");
				// The key is a new Query built from the caller's query, not the caller's object
				// itself.
				querycache[new Query(query)] = queryResult;
				PerfTimer.record("CacheProvider.findResources(Cache updated)");
			}

			var shieldedResources = queryResult.Resources.Select(r => new ResourceShield(r)).ToList();
			PerfTimer.record("CacheProvider.findResources(Done)");
			return new QueryResult(shieldedResources, queryResult.Status);
		}

		private Dictionary<Query, QueryResult> getQueryCache(Context env) {
			Dictionary<String, dynamic> cache = env.getCache(cacheType);
			// The per-instance dictionary is created the first time this id is seen in the cache;
			// the cast assumes nothing else stored a different type under this id.
			var querycache = (Dictionary<Query, QueryResult>)cache.GetOrCreate(cacheId, () => new Dictionary<Query, QueryResult>());
			return querycache;
		}
	
		public IProvider Source
		{
			get { return source; }
		}

		readonly IProvider source;
		readonly CacheType cacheType;
		
		private static int instance;

		private static string GetNextInstanceId() {
            return "CACHING_PROVIDER_INSTANCE: " + Interlocked.Increment(ref instance);
        }


		public void Dispose()
		{
		}
	}

	public class CachingProviderFactory : ITransformerFactory {
		public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source,
			com.obrotro.wing.config.Configuration configuration, System.Collections.Generic.Dictionary<String, object> parameters) {
			// Requires a "CacheType" entry in parameters; the Dictionary indexer throws
			// KeyNotFoundException if it is absent.
			return new CachingProvider(source, CacheType.fromString((string)parameters["CacheType"]));
		}
	}
} 
