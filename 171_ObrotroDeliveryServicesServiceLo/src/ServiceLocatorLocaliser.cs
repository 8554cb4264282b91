/*
 * Builds the user-facing error texts for locator failures from the assembly's string resources. It
 * inserts the type's full name as format argument 0 and, for named lookups, the name as argument
 * 1.
 */
using System;
using Obrotro.DeliveryServices.ServiceLocator.Properties;

namespace Obrotro.DeliveryServices.ServiceLocator
{
    public static class ServiceLocatorLocaliser
    {
        public static string MissingServiceLocator()
        {
            return Resources.MissingServiceLocator;
        }

        public static string MissingServiceOfType(Type type)
        {
            // type must not be null, since FullName is read from it directly.
            return string.Format(Resources.MissingServiceOfType, type.FullName);
        }

        public static string MissingNamedServiceOfType(string name, Type type)
        {
            return string.Format(Resources.MissingNamedServiceOfType, type.FullName, name);
        }

        public static string MissingServicesOfType(Type type)
        {
            return string.Format(Resources.MissingServicesOfType, type.FullName);
        }
    }
}
