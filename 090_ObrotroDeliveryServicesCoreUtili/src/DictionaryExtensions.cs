using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// The two-level helpers take a concrete Dictionary because they create their inner tables as
    /// Dictionary.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Provide a 'less verbose' way of get a value when the key is present and the default value when it is not
        /// </summary>
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            // TryGetValue sets value to default when the key is missing, so the result can be
            // returned without checking. That default is null for references and zero for numbers.
            // A stored default cannot be told apart from a missing key.
            TValue value;
            dictionary.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Provide a 'less verbose' way of get a value when the key is present and return the supplied defaultValue when it is not
        /// </summary>
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue) where TValue : class
        {
            // The class constraint means this overload only applies to reference types.
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Provide a 'less verbose' way of get a value when the key is present or create a new value when it is not and store it for future use
        /// </summary>
        public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> initialiser)
        {
            // The initialiser only runs when the key is missing, so creation is deferred until
            // first use.
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = initialiser();
                // Add rather than the indexer: if the initialiser itself stored the same key, this
                // throws ArgumentException.
                dictionary.Add(key, value);
            }
            return value;
        }

        /// <summary>
        /// Provide a 'less verbose' way of work with 'two level' dictionaries (dictionaries of dictionaries)
        /// </summary>
        public static bool TryGetValueForCompoundKey<TKey1, TKey2, TValue>(this Dictionary<TKey1, Dictionary<TKey2, TValue>> dictionary, TKey1 key1, TKey2 key2, out TValue value)
        {
            // The out value must be set on every path. When key1 is missing, the && stops early
            // and value stays default.
            value = default(TValue);
            Dictionary<TKey2, TValue> innerDictionary;
            return dictionary.TryGetValue(key1, out innerDictionary)
                && innerDictionary.TryGetValue(key2, out value);
        }

        /// <summary>
        /// Provide a 'less verbose' way of work with 'two level' dictionaries (dictionaries of dictionaries)
        /// </summary>
        public static void SetValueForCompoundKey<TKey1, TKey2, TValue>(this Dictionary<TKey1, Dictionary<TKey2, TValue>> dictionary, TKey1 key1, TKey2 key2, TValue value)
        {
            // The inner table is created on first use of key1. The indexer replaces any existing
            // value for key2.
            var innerDictionary = dictionary.GetOrCreate(key1, () => new Dictionary<TKey2, TValue>());
            innerDictionary[key2] = value;
        }

        /// <summary>
        /// Provide a 'less verbose' way of work with 'two level' dictionaries (dictionaries of dictionaries)
        /// </summary>
        public static bool AddValueForCompoundKey<TKey1, TKey2, TValue>(this Dictionary<TKey1, Dictionary<TKey2, TValue>> dictionary, TKey1 key1, TKey2 key2, TValue value)
        {
            var innerDictionary = dictionary.GetOrCreate(key1, () => new Dictionary<TKey2, TValue>());
            // An existing entry is left untouched and false tells the caller nothing was added.
            if (innerDictionary.ContainsKey(key2))
            {
                return false;
            }
            innerDictionary.Add(key2, value);
            return true;
        }

        /// <summary>
        /// Provide a 'less verbose' way of work with 'two level' dictionaries (dictionaries of dictionaries)
        /// </summary>
        public static void RemoveValueForCompoundKey<TKey1, TKey2, TValue>(this Dictionary<TKey1, Dictionary<TKey2, TValue>> dictionary, TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TValue> innerDictionary;
            if (dictionary.TryGetValue(key1, out innerDictionary))
            {
                // Keys missing at either level are ignored without error.
                if (innerDictionary.Remove(key2))
                {
                    // only remove the 'old' innerDictionary if all its values have been removed
                    if (innerDictionary.Count <= 0)
                    {
                        // Dropping the emptied inner table stops the outer table from holding
                        // empty entries for key1.
                        dictionary.Remove(key1);
                    }
                }
            }
        }
        
        /// <summary>
        /// Provide a 'less verbose' way of adding one dictionary's values into another dictionary.
        /// Given that the second dictionary does not need to match exactly the first, as long as they are derived from each other.
        /// Also given that the first dictionary may already contain keys, the second dictionary's set of keys should overwite these values, if present.
        ///
        /// Although should not be needed upon first glance, this method can be quite useful in other circumstances.  For example, when we want to overlay 
        /// a set of extra 'data' (think new ICA file settings) over the top of an existing collection.  Another example could be replacing a dictionary's 
        /// resource string keys with values.  In our example, our first dictionary is our encoded strings.  Our 'dings to add' dictionary is our dictionary of 
        /// key/value pairs of strings that we found in some dynamic language's resource strings.  Our resulting dictionary would be our dictionary of 
        /// substituted values.
        ///  
        /// Note: we include restrictions about the types held in the dictionary, based on the fact that the second dictionary may present more 'derived' types 
        /// than is acceptable to the first dictionary.  This would lead to an exception from the compiler.  We could avoid including the where clauses 
        /// and simply swallow the ILSpecification exception.  However, the compiler is much smarter than this and will save us from ourselves.
        /// </summary>
        /// <param name="valuesToAdd">If this parameter resolves to null, we simply return the original dictionary</param>
        public static void AddAll<TKey1, TKey2, TValue1, TValue2>(this IDictionary<TKey1, TValue1> dictionary, IDictionary<TKey2, TValue2> valuesToAdd) where TKey2 : TKey1 where TValue2 : TValue1
        {
            // A null valuesToAdd is a no-op. A null target only throws once there is at least one
            // entry to copy.
            if (valuesToAdd == null)
            {
                return;
            }
            foreach (var kvp in valuesToAdd)
            {
                // The indexer overwrites keys already present: {a:1, b:2} plus {b:3} gives {a:1,
                // b:3}.
                dictionary[kvp.Key] = kvp.Value;
            }
        }
    }
}
