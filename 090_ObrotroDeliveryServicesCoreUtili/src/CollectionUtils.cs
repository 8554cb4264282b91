using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class CollectionUtils
	{
        /// <summary>
        /// Order-sensitive comparison: both sequences must hold equal items at the same positions.
        /// A null comparer falls back to EqualityComparer&lt;T&gt;.Default.
        /// </summary>
        public static bool IsEqualTo<T>(this IEnumerable<T> current, IEnumerable<T> compareWith, IEqualityComparer<T> comparer)
        {
            // Two nulls, or the same instance, count as equal without enumerating.
            if (ReferenceEquals(current, compareWith))
            {
                return true;
            }

            if ((current == null) || (compareWith == null))
            {
                return false;
            }

            // Count() may enumerate each sequence once here and again below, so lazy or one-shot
            // sources are read twice.
            if (current.Count() != compareWith.Count())
            {
                return false;
            }

            comparer = comparer ?? EqualityComparer<T>.Default;

            using (IEnumerator<T> left = current.GetEnumerator())
            using (IEnumerator<T> right = compareWith.GetEnumerator())
                while (left.MoveNext() && right.MoveNext())
                {
                    if (!comparer.Equals(left.Current, right.Current))
                    {
                        return false;
                    }
                }

            return true;
        }

        public static bool IsEqualTo<T>(this IEnumerable<T> current, IEnumerable<T> compareWith)
        {
            return IsEqualTo(current, compareWith, null);
        }

        public static bool IsEqualTo(this IEnumerable value, IEnumerable compareList)
        {
            // OfType drops null and items of no reference-compatible kind, so [1, null] and [1]
            // compare equal. A null argument throws here instead of returning false.
            return IsEqualTo(value.OfType<object>(), compareList.OfType<object>());
        }
        /// <summary>Returns true if the array is null or empty.</summary>
        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return (null == array) || (0 == array.Length);
        }

        /// <summary>Returns true if the IList is null or empty.</summary>
        public static bool IsNullOrEmpty<T>(this IList<T> list)
        {
            return (null == list) || (0 == list.Count);
        }

        /// <summary>Returns true if the IEnumerable is null or empty.</summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> values)
        {
            // Count() walks the whole sequence only to test for zero.
            return ((null == values) || (0 == values.Count()));
        }

        public static string ToArrayString<T>(this IEnumerable<T> items)
        {
            // Null items print as empty text, e.g. {1, null, 3} gives "[1,,3]"; a null sequence
            // gives "" rather than "[]".
            return (null != items) ? "[" + string.Join(",", items.Select(item => (null == item) ? "" : item.ToString()).ToArray()) + "]" : "";
        }

        public static TResult[] ConvertArray<TSource, TResult>(this TSource[] source, Func<TSource, TResult> converter)
        {
            if (null == converter)
            {
                throw new ArgumentNullException("converter");
            }

            // Null source yields null, not an empty array; the converter is still checked first.
            if (null == source)
            {
                return null;
            }

            int sourceCount = source.Length;
            TResult[] result = new TResult[sourceCount];
            for (int i = 0; i < sourceCount; i++)
            {
                result[i] = converter(source[i]);
            }

            return result;
        }

        public static TResult[] ConvertArray<TSource, TResult>(IEnumerable<TSource> source, Func<TSource, TResult> converter)
        {
            if (null == converter)
            {
                throw new ArgumentNullException("converter");
            }

            if (null == source)
            {
                return null;
            }

            // The array is sized from one enumeration and filled by a second, so the source must
            // yield the same count both times.
            int sourceCount = source.Count();
            TResult[] result = new TResult[sourceCount];
            int j = 0;
            foreach (TSource item in source)
            {
                result[j] = converter(item);
                j++;
            }

            return result;
        }

        /// <summary>
        /// Replaces the caller's array with a new, longer one; originalArray and newItems must not
        /// be null. E.g. [1,2] plus (3) gives [1,2,3].
        /// </summary>
        public static void ExtendArray<T>(ref T[] originalArray, params T[] newItems)
        {
            int originalLength = originalArray.Length;
            int newItemsLength = newItems.Length;
            Array.Resize(ref originalArray, originalLength + newItemsLength);
            Array.Copy(newItems, 0, originalArray, originalLength, newItemsLength);
        }

        /// <summary>
        /// Each value that stands more than once, listed once, in the order of its first repeat; the
        /// comparer, if given, decides which values are the same.
        /// </summary>
        public static IEnumerable<T> Duplicates<T>(this IEnumerable<T> values, IEqualityComparer<T> comparer = null)
        {
            var seen = new HashSet<T>(comparer);
            var repeated = new HashSet<T>(comparer);
            return values.Where(value => !seen.Add(value) && repeated.Add(value)).ToList();
        }

        /// <summary>
        /// The first occurrence of each value, in the order of the source; the comparer, if given,
        /// decides which values are the same.
        /// </summary>
        public static IEnumerable<T> DistinctPreservingOrder<T>(this IEnumerable<T> values, IEqualityComparer<T> comparer = null)
        {
            var seen = new HashSet<T>(comparer);
            return values.Where(seen.Add).ToList();
        }

        public static void ForEach<T>(this IEnumerable<T> values, Action<T> action)
        {
            foreach (var value in values)
            {
                action(value);
            }
        }

        /// <summary>
        /// The values that are not null, in the order of the source.
        /// </summary>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> values) where T : class
        {
            return values.Where(value => value != null);
        }

        /// <summary>
        /// The results of the selector that are not null, in the order of the source.
        /// </summary>
        public static IEnumerable<TResult> SelectIgnoringNulls<TSource, TResult>(this IEnumerable<TSource> values, Func<TSource, TResult> selector) where TResult : class
        {
            return values.Select(selector).Where(value => value != null);
        }

        /// <summary>
        /// The values up to and including the first one that meets the condition; the rest of the
        /// source is not enumerated.
        /// </summary>
        public static IEnumerable<T> TakeUntil<T>(this IEnumerable<T> values, Func<T, bool> condition)
        {
            foreach (var value in values)
            {
                yield return value;
                if (condition(value))
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// The values in consecutive chunks of the given size (the last one may be smaller).
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> values, int size)
        {
            var chunk = new List<T>(size);
            foreach (var value in values)
            {
                chunk.Add(value);
                if (chunk.Count == size)
                {
                    yield return chunk;
                    chunk = new List<T>(size);
                }
            }
            if (chunk.Count > 0)
            {
                yield return chunk;
            }
        }
    }
}
