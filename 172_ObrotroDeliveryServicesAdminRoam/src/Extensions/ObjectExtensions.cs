using System.Collections;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Extensions
{
    /// <summary>
    /// Null and emptiness checks that read as conditions on the value itself.
    /// </summary>
    public static class ObjectExtensions
    {
        public static bool IsNotNull(this object value)
        {
            return value != null;
        }

        /// <summary>
        /// False for null as well as for a sequence without items.
        /// </summary>
        public static bool IsNotEmpty(this IEnumerable values)
        {
            return values != null && values.GetEnumerator().MoveNext();
        }
    }
}
