// Replacement for the Composite Application Library: adds a sequence of items to a collection.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Composite
{
    public static class CollectionExtensions
    {
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            foreach (T item in items)
            {
                collection.Add(item);
            }
            return collection;
        }
    }
}
