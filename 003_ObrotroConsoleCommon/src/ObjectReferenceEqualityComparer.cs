using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace Obrotro.Console.Common
{
    /// <summary>
    /// An equality comparer that compares objects by reference identity.
    /// </summary>
    public class ObjectReferenceEqualityComparer<T> : EqualityComparer<T>
    {
        /// <summary>
        /// <see cref="EqualityComparer{T}.Equals(T, T)"/>
        /// </summary>
        public override bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        /// <summary>
        /// <see cref="EqualityComparer{T}.GetHashCode(T)"/>
        /// </summary>
        public override int GetHashCode(T obj)
        {
            // RuntimeHelpers.GetHashCode ignores any GetHashCode override, so the hash always
            // agrees with the reference test in Equals, even for types with value equality.
            return RuntimeHelpers.GetHashCode(obj);
        }
    }

    /// <summary>
    /// Reference equality comparer for objects with a shared instance.
    /// </summary>
    public class ObjectReferenceEqualityComparer : ObjectReferenceEqualityComparer<object>
    {
        public static ObjectReferenceEqualityComparer Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The comparer holds no state, so one shared instance serves every caller.
        /// </summary>
        private static readonly ObjectReferenceEqualityComparer _instance = new ObjectReferenceEqualityComparer();
    }
}
