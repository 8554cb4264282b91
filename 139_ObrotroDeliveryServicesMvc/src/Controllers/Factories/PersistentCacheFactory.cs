/*
 * Hands out named persistent dictionaries stored on disk under ~/App_Data/Caches/{name}. The map
 * of caches is static, so each name has one cache across all factory instances. The first request
 * for a name creates the cache, and later requests reuse it whatever type arguments they pass.
 */
using System;
using System.Web.Hosting;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Web.Helpers;
using Microsoft.Isam.Esent.Collections.Generic;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Factories
{
    public class PersistentCacheFactory
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;
        /// <summary>
        /// Keyed by cache name; values are untyped because one map holds caches of any key and
        /// value types.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> persistentCaches = new ConcurrentDictionary<string, object>();

        public PersistentDictionary<TKey, TValue> GetPersistentCache<TKey, TValue>(string name)
            where TKey : IComparable<TKey>
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // Create or reuse as necessary a central cache
            var cache = persistentCaches.GetOrAdd(name, (key) => CreateCache<TKey, TValue>(name));

            // Validate we got the right sort of cache
            var typedCache = cache as PersistentDictionary<TKey, TValue>;
            // Either the name was first created with other type arguments, or creation returned
            // null; both are logged and the caller gets null. For example, "x" asked for first as
            // <string,int> and then as <string,string> gives null the second time.
            if (typedCache == null)
            {
                tracer.WriteError("Found cache of wrong type for name '{0}', wanted '{1}' got '{2}'", name,
                    typeof(PersistentDictionary<TKey, TValue>).FullName, cache == null ? "null" : cache.GetType().FullName);
                MvcHelpersLogger.InconsistentCache(name, typeof(TKey), typeof(TValue));
            }
            tracer.WriteVerbose("Cache '{0}' : {1}", name, typedCache);
            return typedCache;
        }

        private static object CreateCache<TKey, TValue>(string name)
            where TKey : IComparable<TKey>
        {
            // For example, name "orders" maps to ~/App_Data/Caches/orders, resolved to a physical
            // folder through the current HTTP context.
            var relativeDir = string.Format("~/App_Data/Caches/{0}", name);
            var baseDir = HttpContextBaseUtilities.Current.Server.MapPath(relativeDir);
            PersistentDictionary<TKey, TValue> persistentCache = null;
            try
            {
                // Create the cache, persisted to ~/App_Data/Caches/{name}
                persistentCache = new PersistentDictionary<TKey, TValue>(baseDir);
                tracer.WriteVerbose("Created cache '{0}' : {1}", name, persistentCache);
            }
            catch (Exception ex)
            {
                // Failures are logged and reported rather than thrown, so this returns null.
                tracer.WriteError("Failed to create cache '{0}': {1}", name, ex);
                MvcHelpersLogger.FailedToCreateCache(name, typeof(TKey), typeof(TValue));
            }
            return persistentCache;
        }
    }
}
