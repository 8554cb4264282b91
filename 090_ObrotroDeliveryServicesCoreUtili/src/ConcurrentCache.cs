/*
 * A thread-safe key-value cache of reference-type values, where every operation delegates to one
 * shared ConcurrentDictionary field.
 */
using System;
using System.Collections.Concurrent;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public class ConcurrentCache<TKey, TValue> : ICache<TKey, TValue>
        where TValue : class
    {
        public bool TryGetValue(TKey key, out TValue value)
        {
            return this.cache.TryGetValue(key, out value);
        }

        public TValue this[TKey key]
        {
            get
            {
                // Reading a missing key throws KeyNotFoundException, so use TryGetValue to probe.
                return this.cache[key];
            }

            set
            {
                this.cache[key] = value;
            }
        }

        public TValue GetOrCreate(TKey key, Func<TKey, TValue> creator)
        {
            // Under contention the creator can run more than once for a key, but only one result
            // is stored and returned to all callers.
            return this.cache.GetOrAdd(key, creator);
        }

        public void Remove(TKey key)
        {
            TValue removed;
            this.cache.TryRemove(key, out removed);
        }

        #region Fields

        /// <summary>
        /// Cache to hold all stored values.
        /// </summary>
        private readonly ConcurrentDictionary<TKey, TValue> cache = new ConcurrentDictionary<TKey, TValue>();
        #endregion;
    }
}
