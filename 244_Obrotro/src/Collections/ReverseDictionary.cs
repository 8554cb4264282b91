using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Obrotro.Collections
{
    /// <summary>
    ///     Implements a dictionary that allows order-reversed value/key duplexing.
    /// </summary>
    /// <typeparam name="TFirst">The type that forms the first part of this dictionary (Key in other dictionary classes).</typeparam>
    /// <typeparam name="TSecond">The type that forms the second part of this dictionary (Value in other dictionary classes).</typeparam>
    public class ReverseDictionary<TFirst, TSecond> : IDictionary<TSecond, TFirst>
    {
        /// <summary>Backing store <see cref="Dictionary{TKey,TValue}"/>.</summary>
        private readonly Dictionary<TSecond, TFirst> _dictionary = new Dictionary<TSecond, TFirst>();

        /// <summary>Removes all elements from this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <remarks>
        ///     This method is internal in accordance with CA1033; the public equivalent calls it directly
        ///     and is always marked visible.
        /// </remarks>
        protected virtual void InternalClear()
        {
            // All mutations go through these protected virtual hooks, so a subclass that overrides
            // them sees every write made through this type.
            _dictionary.Clear();
        }

        /// <summary>Adds an element to this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <param name="value">The value of the mapping to add.</param>
        /// <param name="key">The key of the mapping to add.</param>
        /// <remarks>
        ///     This method is internal in accordance with CA1033; the public equivalent calls it directly
        ///     and is always marked visible.
        /// </remarks>
        protected virtual void InternalAdd(TFirst value, TSecond key)
        {
            // The arguments come value-first and the backing dictionary is keyed by TSecond. A
            // duplicate key throws ArgumentException.
            _dictionary.Add(key, value);
        }

        /// <summary>Removes an element from this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <param name="value">The value of the mapping to remove.</param>
        /// <param name="key">The key of the mapping to remove.</param>
        /// <remarks>
        ///     This method is internal in accordance with CA1033; the public equivalent calls it directly
        ///     and is always marked visible.
        /// </remarks>
        protected virtual bool InternalRemove(TFirst value, TSecond key)
        {
            // The value argument is not used here. Removal matches on the key alone, but the value
            // is passed so overrides can use it.
            return _dictionary.Remove(key);
        }

        /// <summary>Sets an element in this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <param name="value">The value of the mapping to set.</param>
        /// <param name="key">The key of the mapping to set.</param>
        /// <remarks>
        ///     This method is internal in accordance with CA1033; the public equivalent calls it directly
        ///     and is always marked visible.
        /// </remarks>
        protected virtual void InternalSetValue(TFirst value, TSecond key)
        {
            // The indexer overwrites an existing entry or adds a new one, unlike InternalAdd,
            // which throws on a duplicate.
            _dictionary[key] = value;
        }

        /// <summary>Removes all elements from this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        public void Clear()
        {
            InternalClear();
        }

        /// <summary>Adds an element to this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <param name="item">The mapping to add.</param>
        void ICollection<KeyValuePair<TSecond, TFirst>>.Add(KeyValuePair<TSecond, TFirst> item)
        {
            // Through the interface, the pair's Key is TSecond and its Value is TFirst, and both
            // are passed to the hook in swapped order.
            InternalAdd(item.Value, item.Key);
        }

        /// <summary>Removes an element from this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <param name="item">The mapping to remove.</param>
        bool ICollection<KeyValuePair<TSecond, TFirst>>.Remove(KeyValuePair<TSecond, TFirst> item)
        {
            // The pair is removed only when both its key and its value match a stored mapping.
            return ((ICollection<KeyValuePair<TSecond, TFirst>>) _dictionary).Contains(item)
                && InternalRemove(item.Value, item.Key);
        }

        /// <summary>Adds an element to this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <param name="key">The key of the mapping to add.</param>
        /// <param name="value">The value of the mapping to add.</param>
        public void Add(TSecond key, TFirst value)
        {
            InternalAdd(value, key);
        }

        /// <summary>Removes an element from this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <param name="key">The key of the mapping to remove.</param>
        public bool Remove(TSecond key)
        {
            TFirst value;
            // The lookup supplies the stored value so that InternalRemove gets both halves of the
            // mapping. A missing key returns false without calling the hook.
            return TryGetValue(key, out value) && InternalRemove(value, key);
        }

        /// <summary>Retreives an element by its key.</summary>
        /// <param name="key">The key to search for.</param>
        /// <returns>The value retreived.</returns>
        public TFirst this[TSecond key]
        {
            // Reads skip the hooks and throw KeyNotFoundException for a missing key.
            get { return _dictionary[key]; }
            // Writes go through InternalSetValue, so an override sees every indexer assignment.
            set { InternalSetValue(value, key); }
        }

        /// <summary>Retreives the enumeration of key/value pairs.</summary>
        /// <returns>An implementation of <see cref="IEnumerator{T}"/> that allows retreival of this dictionary's elements.</returns>
        public IEnumerator<KeyValuePair<TSecond, TFirst>> GetEnumerator()
        {
            // The enumerator comes from the backing dictionary, so writing while enumerating
            // throws.
            return _dictionary.GetEnumerator();
        }

        /// <summary>Retreives the enumeration of key/value pairs.</summary>
        /// <returns>An implementation of <see cref="IEnumerator{T}"/> that allows retreival of this dictionary's elements.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Determines if the specified key/value pair exists in this dictionary.</summary>
        /// <param name="item">The item to search for; <see cref="KeyValuePair{TKey,TValue}.Key">Key</see> must not be null.</param>
        /// <returns>True if the item exists in the dictionary.</returns>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes",
            Justification = "This method is invisible to match Dictionary<,>")]
        bool ICollection<KeyValuePair<TSecond, TFirst>>.Contains(KeyValuePair<TSecond, TFirst> item)
        {
            // The cast reaches Dictionary's pair-aware Contains, which compares the value as well
            // as the key.
            return ((ICollection<KeyValuePair<TSecond, TFirst>>) _dictionary).Contains(item);
        }

        /// <summary>Copies this <see cref="ReverseDictionary{TFirst,TSecond}"/> into an array.</summary>
        /// <param name="array">The array to copy into.</param>
        /// <param name="arrayIndex">The index to begin the copy at.</param>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes",
            Justification = "This method is invisible to match Dictionary<,>")]
        void ICollection<KeyValuePair<TSecond, TFirst>>.CopyTo(KeyValuePair<TSecond, TFirst>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TSecond, TFirst>>)_dictionary).CopyTo(array, arrayIndex);
        }

        /// <summary>The amount of items in this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        public int Count
        {
            get { return _dictionary.Count; }
        }

        /// <summary>Used in the ICollection&lt;T&gt; implementation, but not otherwise used.</summary>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes",
            Justification = "This method is invisible to match Dictionary<,>")]
        bool ICollection<KeyValuePair<TSecond, TFirst>>.IsReadOnly
        {
            get
            {
                // The backing dictionary always reports false, so this collection is always
                // writable.
                return ((ICollection<KeyValuePair<TSecond, TFirst>>) _dictionary).IsReadOnly;
            }
        }

        /// <summary>Gets a value from this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <param name="key">The key to search for.</param>
        /// <param name="value">The location to store the retreived value in.</param>
        /// <returns>True if the value was found and retreived.</returns>
        public bool TryGetValue(TSecond key, out TFirst value)
        {
            // A null key throws ArgumentNullException when TSecond is a reference type.
            return _dictionary.TryGetValue(key, out value);
        }

        /// <summary>Determines if this <see cref="ReverseDictionary{TFirst,TSecond}"/> has a particular key in it.</summary>
        /// <param name="key">The key to search for; must not be null.</param>
        /// <returns>True if <paramref name="key"/> exists in the dictionary.</returns>
        public bool ContainsKey(TSecond key)
        {
            return _dictionary.ContainsKey(key);
        }

        /// <summary>Retreives all the keys in this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <returns>An collection of all the keys in this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</returns>
        public ICollection<TSecond> Keys
        {
            // The returned collections are live views over the backing dictionary, not snapshots.
            get { return _dictionary.Keys; }
        }

        /// <summary>Retreives all the values in this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</summary>
        /// <returns>An collection of all the values in this <see cref="ReverseDictionary{TFirst,TSecond}"/>.</returns>
        public ICollection<TFirst> Values
        {
            get { return _dictionary.Values; }
        }
    }
}
