/*
 * Finds a public property on an object's runtime type by name, ignoring case.
 */
using System.Reflection;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    /// <summary>
    /// Internal lookup helper for property access by name.
    /// </summary>
    internal static class ReflectionHelper
    {
        internal static PropertyInfo GetPropertyInfo(object obj, string propertyName)
        {
            var type = obj.GetType();
            var properties = type.GetProperties();

            foreach (var propInfo in properties)
            {
                // Names are compared ordinally without case, so "name" finds "Name"; when several
                // names differ only in case, the first returned by GetProperties wins.
                if (propInfo.Name.Equals(propertyName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return propInfo;
                }
            }

            // Null means the runtime type has no public property with that name.
            return null;
        }
    }
}
