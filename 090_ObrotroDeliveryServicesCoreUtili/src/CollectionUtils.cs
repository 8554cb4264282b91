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
        public static bool IsNullOrEmpty<T>(T[] array)
        {
            return (null == array) || (0 == array.Length);
        }

        /// <summary>Returns true if the IList is null or empty.</summary>
        public static bool IsNullOrEmpty<T>(IList<T> list)
        {
            return (null == list) || (0 == list.Count);
        }

        /// <summary>Returns true if the IEnumerable is null or empty.</summary>
        public static bool IsNullOrEmpty<T>(IEnumerable<T> values)
        {
            // Count() walks the whole sequence only to test for zero.
            return ((null == values) || (0 == values.Count()));
        }

        public static string ToArrayString<T>(IEnumerable<T> items)
        {
            // Null items print as empty text, e.g. {1, null, 3} gives "[1,,3]"; a null sequence
            // gives "" rather than "[]".
            return (null != items) ? "[" + string.Join(",", items.Select(item => (null == item) ? "" : item.ToString()).ToArray()) + "]" : "";
        }

        public static TResult[] ConvertArray<TSource, TResult>(TSource[] source, Func<TSource, TResult> converter)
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
    }
}
