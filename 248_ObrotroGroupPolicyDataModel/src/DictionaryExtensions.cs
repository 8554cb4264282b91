/*
 * Dictionary lookup that returns default(U), such as null or zero, when the key is absent.
 */
using System.Collections.Generic;

namespace Obrotro.GroupPolicy.DataModel
{
    internal static class DictionaryExtensions
    {
        public static U ValueOrDefault<T, U>(this IDictionary<T, U> dictionary, T key)
        {
            U value;
            dictionary.TryGetValue(key, out value);
            return value;
        }
    }
}
