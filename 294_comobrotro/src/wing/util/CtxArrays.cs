using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing.util {
    /// <summary>
    /// Value comparison, copying and splitting of arrays.
    /// </summary>
    public static class CtxArrays {
        /// <summary>
        /// Two nulls are equal; otherwise the arrays must hold equal items in the same order.
        /// </summary>
        public static bool AreEqual<T>(T[] a, T[] b) {
            if (a == null || b == null) {
                return a == null && b == null;
            }
            return a.SequenceEqual(b);
        }

        /// <summary>
        /// A hash of the items, consistent with AreEqual; 0 for null.
        /// </summary>
        public static int GetHashCode<T>(T[] array) {
            if (array == null) {
                return 0;
            }
            return array.Aggregate(17, (hash, item) => hash * 31 + (item == null ? 0 : item.GetHashCode()));
        }

        public static T[] CreateCopy<T>(T[] array) {
            return array == null ? null : (T[])array.Clone();
        }

        /// <summary>
        /// The array cut in order into pieces of chunkSize items; the last piece holds the rest.
        /// </summary>
        public static T[][] Chunk<T>(T[] array, int chunkSize) {
            var chunks = new List<T[]>();
            for (int start = 0; start < array.Length; start += chunkSize) {
                chunks.Add(array.Skip(start).Take(chunkSize).ToArray());
            }
            return chunks.ToArray();
        }
    }
}
