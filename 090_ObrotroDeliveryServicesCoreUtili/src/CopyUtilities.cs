using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Static helpers whose methods all return null for null input instead of throwing, so optional
    /// members can be copied without a null check first.
    /// </summary>
    public static class CopyUtilities
    {
        /// <summary>
        /// Clones a value if it is not null. Otherwise it just returns the value as-is.
        /// </summary>
        /// <typeparam name="T">The type of thing to clone.</typeparam>
        /// <param name="value">The thing to clone. Can be null.</param>
        public static T Clone<T>(this T value) where T : ICloneable
        {
            // The null test is on the value, so a value type implementing ICloneable is always
            // cloned and never gives default. If Clone returns an object that is not a T, the cast
            // throws InvalidCastException.
            return value != null ? (T)value.Clone() : default(T);
        }

        /// <summary>
        /// Clones a list using the ICloneable interface.
        /// NOTE: ICloneable should implement a deep-copy clone.
        /// </summary>
        /// <typeparam name="T">The type of list to clone.</typeparam>
        /// <param name="values">The list to clone. Can be null.</param>
        public static List<T> CloneList<T>(this IEnumerable<T> values) where T : ICloneable
        {
            // Uses the single-item Clone for each element, so null elements stay null in the copy
            // instead of throwing.
            return CloneList(values, Clone);
        }

        /// <summary>
        /// Clones a list of value types.
        /// </summary>
        public static List<T> CloneValueTypeList<T>(IEnumerable<T> values) where T : struct
        {
            // Each struct is copied by assignment. Reference fields inside a struct still point at
            // the same objects as the original.
            return CloneList(values, value => value);
        }

        /// <summary>
        /// Clones a list using a function to clone the elements.
        /// </summary>
        /// <typeparam name="T">The type of list to clone.</typeparam>
        /// <param name="values">The list to clone. Can be null.</param>
        /// <param name="elementClone">The function to use to clone the elements of the list. This function should 
        /// implement a deep clone - or at least a clone deep enough that allows the new list to be manipulated without 
        /// causing changes in the original list.</param>
        public static List<T> CloneList<T>(IEnumerable<T> values, System.Func<T, T> elementClone)
        {
            // ToList runs the whole sequence at once, so later changes to the source do not reach
            // the copy. Empty input gives an empty list, not null. An exception from elementClone
            // propagates and no partial list is returned.
            return values != null ? values.Select(elementClone).ToList() : null;
        }

        /// <summary>
        /// Clones an array using the ICloneable interface.
        /// NOTE: ICloneable should implement a deep-copy clone.
        /// </summary>
        /// <typeparam name="T">The type of array to clone.</typeparam>
        /// <param name="values">The array to clone. Can be null.</param>
        public static T[] CloneArray<T>(IEnumerable<T> values) where T : ICloneable
        {
            // Uses the single-item Clone for each element, so null elements stay null in the copy.
            return CloneArray(values, Clone);
        }

        /// <summary>
        /// Clones an array using a function to clone the elements.
        /// </summary>
        /// <typeparam name="T">The type of array to clone.</typeparam>
        /// <param name="values">The array to clone. Can be null.</param>
        /// <param name="elementClone">The function to use to clone the elements of the list. This function should 
        /// implement a deep clone - or at least a clone deep enough that allows the new list to be manipulated without 
        /// causing changes in the original list.</param>
        public static T[] CloneArray<T>(IEnumerable<T> values, System.Func<T, T> elementClone)
        {
            // Runs the whole sequence at once. Empty input gives an empty array and null input
            // gives null.
            return values != null ? values.Select(elementClone).ToArray() : null;
        }
    }
}
