/*
 * Read-only copy of a key-to-sequence dictionary, which FarmGroupFilter uses for both its
 * farm-to-group-name and farm-to-SID mappings. Pairs with a null key or a null sequence are
 * dropped. Every kept sequence is enumerated once, at construction, into its own read-only list,
 * so later changes to the source do not show through.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Groups
{
    public class ImmutableMappings<TKey, TValue>
    {
        private readonly Dictionary<TKey, ReadOnlyCollection<TValue>> mappings;
        private readonly ReadOnlyCollection<TKey> keys;

        public ImmutableMappings(IDictionary<TKey, IEnumerable<TValue>> initialMappings)
        {
            if (initialMappings == null)
                throw new ArgumentNullException("initialMappings");

            mappings = new Dictionary<TKey, ReadOnlyCollection<TValue>>();

            foreach (var pair in initialMappings)
            {
                if (pair.Key != null && pair.Value != null)
                {
                    mappings.Add(pair.Key, new ReadOnlyCollection<TValue>(pair.Value.ToList()));
                }
            }

            keys = new ReadOnlyCollection<TKey>(mappings.Keys.ToList());
        }

        public ReadOnlyCollection<TKey> Keys
        {
            get { return keys; }
        }

        public ReadOnlyCollection<TValue> this[TKey key]
        {
            get
            {
                // A missing key yields null instead of a KeyNotFoundException, and FarmGroupFilter
                // passes that null on for farms that have no resolved SIDs.
                return mappings.ContainsKey(key) ? mappings[key] : null;
            }
        }
    }
}
