/*
 * Read-only copy of a dictionary, taken once at construction, that drops any pair whose key or
 * value is null. Keys is a list of the copied keys fixed at that moment; the indexer leaves
 * missing-key handling to GetOrDefault.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Groups
{
    public class ImmutableMapping<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> mapping;
        private readonly ReadOnlyCollection<TKey> keys;

        public ImmutableMapping(IDictionary<TKey, TValue> initialMapping)
        {
            if (initialMapping == null)
                throw new ArgumentNullException("initialMapping");

            // The copy is separate from the caller's dictionary, so changes made to that
            // dictionary afterwards are not seen here.
            mapping = new Dictionary<TKey, TValue>();

            foreach (var pair in initialMapping)
            {
                if (pair.Key != null && pair.Value != null)
                {
                    mapping.Add(pair.Key, pair.Value);
                }
            }

            keys = new ReadOnlyCollection<TKey>(mapping.Keys.ToList());
        }

        public ReadOnlyCollection<TKey> Keys
        {
            get { return keys; }
        }

        public TValue this[TKey key]
        {
            get { return mapping.GetOrDefault(key); }
        }
    }
}
