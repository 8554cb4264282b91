/*
 * Maps each key object to a tag and its data under a single lock, and a lookup returns the data
 * only while the caller's tag equals the stored one. The ConditionalWeakTable matches keys by
 * reference, so two equal but distinct key objects get separate entries, and an entry vanishes
 * once its key is collected.
 */
using System;
using System.Runtime.CompilerServices;
using com.obrotro.wing.util;

namespace PublicAPI.Utilities
{
    /// <summary>
    /// The validity cache of SynchronizedValidityCache, holding its keys weakly: an entry goes
    /// when its key object is no longer used elsewhere. Keys are told apart by reference.
    /// </summary>
    public class WeakSynchronizedValidityCache<TKey, TTag, TData> : IValidityCache<TKey, TTag, TData>
        where TKey : class
    {
        private sealed class Entry
        {
            public TTag Tag;
            public TData Data;
        }

        private readonly ConditionalWeakTable<TKey, Entry> entries = new ConditionalWeakTable<TKey, Entry>();

        public TData this[TKey key, TTag validityTag]
        {
            get
            {
                lock (entries)
                {
                    Entry entry;
                    return entries.TryGetValue(key, out entry) && Equals(entry.Tag, validityTag) ? entry.Data : default(TData);
                }
            }
            set
            {
                lock (entries)
                {
                    Entry entry = entries.GetOrCreateValue(key);
                    entry.Tag = validityTag;
                    entry.Data = value;
                }
            }
        }

        public TData GetOrAdd(TKey key, TTag validityTag, Func<TData> factory)
        {
            lock (entries)
            {
                Entry entry = entries.GetOrCreateValue(key);
                // A fresh entry from GetOrCreateValue has default data and fails this test, so it
                // gets filled. Stored null data also counts as missing, so a factory that returns
                // null runs again on every call.
                if (entry.Data == null || !Equals(entry.Tag, validityTag))
                {
                    entry.Tag = validityTag;
                    entry.Data = factory();
                }
                return entry.Data;
            }
        }
    }
}
