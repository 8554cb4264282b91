/*
 * Looks up a string through the first public property of the given type whose type is
 * ResourceManager, reading that property as static. The key itself is returned only when no such
 * property exists; when a manager is found, its GetString result is returned as is, even for a key
 * it does not hold.
 */
using System;
using System.Reflection;
using System.Resources;

namespace Obrotro.DeliveryServices.Admin.Presentation.Utils
{
    /// <summary>
    /// Resource utilities.
    /// </summary>
    internal static class ResourceHelper
    {
        public static string LookupResource(Type resourceManagerProvider, string resourceKey)
        {
            foreach (PropertyInfo staticProperty in resourceManagerProvider.GetProperties())
            {
                if (staticProperty.PropertyType == typeof(ResourceManager))
                {
                    var resourceManager = (ResourceManager)staticProperty.GetValue(null, null);
                    var resourceValue = resourceManager.GetString(resourceKey);
                    return resourceValue;
                }
            }

            return resourceKey;
        }
    }
}
