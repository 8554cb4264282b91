using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Install.ServerSetup.UserInterface
{
    /// <summary>
    /// Adds and removes the view models of one list in another, matching items with a comparison.
    /// </summary>
    static internal class CollectionExtensions
    {
        public static void AddWhere<T>(this ICollection<T> target, IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (T item in source.Where(predicate).ToList())
            {
                target.Add(item);
            }
        }

        public static void AddWhereEnum<T>(this ICollection<T> target, IEnumerable source, Func<T, bool> predicate)
        {
            target.AddWhere(source.Cast<T>(), predicate);
        }

        /// <summary>
        /// Adds the items that the target does not hold yet.
        /// </summary>
        public static void AddUnique<T>(this ICollection<T> target, IEnumerable source, Func<T, T, bool> equals)
        {
            foreach (T item in source.Cast<T>().ToList())
            {
                if (!target.Contains(item, equals))
                {
                    target.Add(item);
                }
            }
        }

        public static void RemoveAll<T>(this ICollection<T> target, IEnumerable items)
        {
            foreach (T item in items.Cast<T>().ToList())
            {
                target.Remove(item);
            }
        }

        /// <summary>
        /// Removes the target's items that equal one of the items and match the predicate.
        /// </summary>
        public static void RemoveAll<T>(this ICollection<T> target, IEnumerable items, Func<T, bool> predicate, Func<T, T, bool> equals)
        {
            foreach (T item in items.Cast<T>().ToList())
            {
                foreach (T match in target.Where(t => equals(t, item) && predicate(t)).ToList())
                {
                    target.Remove(match);
                }
            }
        }

        public static bool Contains<T>(this IEnumerable<T> source, T item, Func<T, T, bool> equals)
        {
            return source.Any(t => equals(t, item));
        }
    }
}
