/*
 * Keeps a one-to-one mapping searchable in both directions by storing every pair in two
 * dictionaries, AToB and BToA, and changing both together on each add, remove, set and clear. The
 * Reverse view is a second instance that shares the same two dictionaries with their roles
 * swapped, so a change made through either side shows in both, and Reverse.Reverse returns the
 * original. Enumeration, Count, Keys and Values all read the forward dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.Console.Common
{
    public class TwoWayDictionary<TKeyValue, TValueKey> : IDictionary<TKeyValue, TValueKey>
    {
        /// <summary>
        /// Creates a new TwoWayDictionary with default equality comparers
        /// </summary>
        public TwoWayDictionary()
            : this(null, null)
        {
        }

        /// <summary>
        /// Creates a new TwoWayDictionary with a custom comparer for the key values
        /// </summary>
        public TwoWayDictionary(IEqualityComparer<TKeyValue> keyComparer)
            : this(keyComparer, null)
        {
        }

        /// <summary>
        /// Creates a new TwoWayDictionary with a custom comparer for the value keys
        /// </summary>
        public TwoWayDictionary(IEqualityComparer<TValueKey> valueComparer)
            : this(null, valueComparer)
        {
        }

        /// <summary>
        /// Creates a new TwoWayDictionary with custom value and key comparers
        /// </summary>
        public TwoWayDictionary(IEqualityComparer<TKeyValue> keyComparer, IEqualityComparer<TValueKey> valueComparer)
        {
            // Each comparer applies only to its own side; null falls back to the default equality
            // comparer for that type.
            AToB = keyComparer == null ?
                new Dictionary<TKeyValue, TValueKey>() :
                new Dictionary<TKeyValue, TValueKey>(keyComparer);

            BToA = valueComparer == null ?
                new Dictionary<TValueKey, TKeyValue>() :
                new Dictionary<TValueKey, TKeyValue>(valueComparer);

            // The reverse instance gets the same two dictionaries swapped plus a reference back to
            // this, so both views stay in step without copying.
            reverse = new TwoWayDictionary<TValueKey, TKeyValue>(this, BToA, AToB);
        }

        /// <summary>
        /// Private constructor.  Used to construct reverse dictionaries, which have their AToB and BToA swapped.
        /// </summary>
        private TwoWayDictionary(TwoWayDictionary<TValueKey, TKeyValue> reverse, IDictionary<TKeyValue, TValueKey> atob, IDictionary<TValueKey, TKeyValue> btoa)
        {
            AToB = atob;
            BToA = btoa;
            this.reverse = reverse;
        }

        public TwoWayDictionary<TValueKey, TKeyValue> Reverse
        {
            get { return reverse; }
        }

        #region IDictionary<TKeyValue,TValueKey> Members

        public bool ContainsKey(TKeyValue key)
        {
            return AToB.ContainsKey(key);
        }

        /// <summary>
        /// When TKeyValue and TValueKey are the same type, the compiler cannot choose between this
        /// and the other paired overloads (ContainsKey, TryGetValue, the indexers, Contains, CopyTo
        /// and the one-comparer constructors), so those calls do not compile.
        /// </summary>
        public bool ContainsKey(TValueKey key)
        {
            return BToA.ContainsKey(key);
        }

        public void Add(TKeyValue key, TValueKey value)
        {
            // Nulls are rejected on both sides because each side becomes a key in one of the
            // dictionaries.
            if (object.ReferenceEquals(value, null))
            {
                throw new ArgumentNullException("value");
            }

            if (object.ReferenceEquals(key, null))
            {
                throw new ArgumentNullException("key");
            }

            // A duplicate value is caught up front; a duplicate key is rejected by AToB.Add, which
            // throws before BToA is touched, so both dictionaries stay consistent either way.
            if (BToA.ContainsKey(value))
            {
                throw new ArgumentException("value is already in the dictionary", "value");
            }

            AToB.Add(key, value);
            BToA.Add(value, key);
        }

        public bool Remove(TKeyValue key)
        {
            TValueKey value;
            // Looks up the paired value first so that its reverse entry can be removed as well.
            if (!AToB.TryGetValue(key, out value))
            {
                return false;
            }

            BToA.Remove(value);
            return AToB.Remove(key);
        }

        public bool TryGetValue(TKeyValue key, out TValueKey value)
        {
            return AToB.TryGetValue(key, out value);
        }

        public bool TryGetValue(TValueKey key, out TKeyValue value)
        {
            return BToA.TryGetValue(key, out value);
        }

        public TValueKey this[TKeyValue key]
        {
            get { return AToB[key]; }
            set
            {
                // Drops the old value's reverse entry before overwriting; e.g. with 1 -> "a",
                // setting this[1] = "b" removes "a" -> 1 and leaves 1 -> "b" and "b" -> 1.
                TValueKey oldValue;
                if (AToB.TryGetValue(key, out oldValue))
                {
                    BToA.Remove(oldValue);
                }
                AToB[key] = value;
                BToA[value] = key;
            }
        }

        public TKeyValue this[TValueKey key]
        {
            get { return BToA[key]; }
            set
            {
                // Mirror of the forward setter: removes the forward entry of the key this value
                // was paired with, then writes both directions.
                TKeyValue oldKey;
                if (BToA.TryGetValue(key, out oldKey))
                {
                    AToB.Remove(oldKey);
                }
                AToB[value] = key;
                BToA[key] = value;
            }
        }

        public TValueKey GetValueFromKey(TKeyValue key)
        {
            return AToB[key];
        }

        public TKeyValue GetKeyFromValue(TValueKey key)
        {
            return BToA[key];
        }

        public ICollection<TKeyValue> Keys
        {
            get { return AToB.Keys; }
        }

        /// <summary>
        /// Values is read from the forward dictionary, so it lists every TValueKey in the same
        /// order as Keys.
        /// </summary>
        public ICollection<TValueKey> Values
        {
            get { return AToB.Values; }
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKeyValue,TValue>> Members

        public IEnumerator<KeyValuePair<TKeyValue, TValueKey>> GetEnumerator()
        {
            return AToB.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return AToB.GetEnumerator();
        }

        #endregion

        #region ICollection<KeyValuePair<TKeyValue,TValueKey>> Members

        public void Add(KeyValuePair<TKeyValue, TValueKey> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            AToB.Clear();
            BToA.Clear();
        }

        public bool Contains(KeyValuePair<TKeyValue, TValueKey> item)
        {
            return AToB.Contains(item);
        }

        public bool Contains(KeyValuePair<TValueKey, TKeyValue> item)
        {
            return BToA.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKeyValue, TValueKey>[] array, int arrayIndex)
        {
            AToB.CopyTo(array, arrayIndex);
        }

        public void CopyTo(KeyValuePair<TValueKey, TKeyValue>[] array, int arrayIndex)
        {
            BToA.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<TKeyValue, TValueKey> item)
        {
            // ICollection.Remove on a pair removes an entry only when both key and value match, so
            // the reversed pair is removed from BToA and the original pair from AToB.
            BToA.Remove(new KeyValuePair<TValueKey, TKeyValue>(item.Value, item.Key));
            return AToB.Remove(item);
        }

        public int Count
        {
            get { return AToB.Count; }
        }

        public bool IsReadOnly
        {
            get { return AToB.IsReadOnly; }
        }

        #endregion

        /// <summary>
        /// AToB and BToA hold the same pairs in opposite directions; every mutating member updates
        /// both.
        /// </summary>
        private readonly IDictionary<TKeyValue, TValueKey> AToB;
        private readonly IDictionary<TValueKey, TKeyValue> BToA;
        private readonly TwoWayDictionary<TValueKey, TKeyValue> reverse;
    }
}
