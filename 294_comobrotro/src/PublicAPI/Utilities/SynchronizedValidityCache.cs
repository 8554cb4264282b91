using System;
using System.Collections.Generic;
using com.obrotro.wing.util;

namespace PublicAPI.Utilities
{
    /// <summary>
    /// A thread-safe cache whose entries are valid for one tag: a lookup with another tag than the
    /// one an entry was stored with finds nothing (the default value), and GetOrAdd then replaces
    /// the entry.
    /// </summary>
    public class SynchronizedValidityCache<TKey, TTag, TData> : IValidityCache<TKey, TTag, TData>
    {
        private readonly Dictionary<TKey, KeyValuePair<TTag, TData>> entries = new Dictionary<TKey, KeyValuePair<TTag, TData>>();

        public TData this[TKey key, TTag validityTag]
        {
            get
            {
                lock (entries)
                {
                    KeyValuePair<TTag, TData> entry;
                    return entries.TryGetValue(key, out entry) && Equals(entry.Key, validityTag) ? entry.Value : default(TData);
                }
            }
            set
            {
                lock (entries)
                {
                    entries[key] = new KeyValuePair<TTag, TData>(validityTag, value);
                }
            }
        }

        public TData GetOrAdd(TKey key, TTag validityTag, Func<TData> factory)
        {
            lock (entries)
            {
                KeyValuePair<TTag, TData> entry;
                if (entries.TryGetValue(key, out entry) && Equals(entry.Key, validityTag))
                {
                    return entry.Value;
                }
                TData data = factory();
                entries[key] = new KeyValuePair<TTag, TData>(validityTag, data);
                return data;
            }
        }
    }
}
