using System;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    /// <summary>
    /// Finds configuration attributes by reflection so collection items can be addressed by their
    /// key property.
    /// </summary>
    internal static class ConfigurationHelper
    {
        /// <summary>
        /// Extracts the configuration attributes from a <see cref="PropertyInfo" />.
        /// </summary>
        /// <param name="propertyInfo">The <see cref="PropertyInfo" /> to ge the configuration attributes from.</param>
        /// <returns>Array of <see cref="ConfigurationPropertyAttribute" />.</returns>
        internal static ConfigurationPropertyAttribute[] GetConfigAttributes(PropertyInfo propertyInfo)
        {
            // GetCustomAttributes called with an attribute type returns an array of that type, so
            // the cast gives an empty array rather than null when none are present.
            return (propertyInfo.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true) as ConfigurationPropertyAttribute[]);
        }

        /// <summary>
        /// Extracts the collection configuration attributes from a <see cref="ConfigurationElementCollection" />.
        /// </summary>
        /// <param name="collection">The <see cref="ConfigurationElementCollection" /> to get the configuration attributes from.</param>
        /// <returns>Array of <see cref="ConfigurationCollectionAttribute" />.</returns>
        private static ConfigurationCollectionAttribute[] GetConfigurationCollectionAttributes(ConfigurationElementCollection collection)
        {
            return (collection.GetType().GetCustomAttributes(typeof(ConfigurationCollectionAttribute), true) as ConfigurationCollectionAttribute[]);
        }

        /// <summary>
        /// Determines if a collection is ordered.
        /// </summary>
        /// <param name="collection">The collection to check for being ordered.</param>
        /// <returns>True - if collection is ordered.</returns>
        internal static bool IsOrderedCollection(ConfigurationElementCollection collection)
        {
            Type t = collection.GetType();
            var orderAttrs = t.GetCustomAttributes(typeof (OrderedCollectionAttribute), true) as
                OrderedCollectionAttribute[];

            return (orderAttrs != null && orderAttrs.Length > 0);
        }

        /// <summary>
        /// Gets the <code>PropertyInfo</code> for the collection's key property.
        /// </summary>
        /// <param name="collection">The collection whose key's property info is required.</param>
        /// <returns>The collection key's <code>PropertyInfo</code>.</returns>
        internal static PropertyInfo GetKeyProperty(ConfigurationElementCollection collection)
        {
            // The element type comes only from the collection's ConfigurationCollection attribute;
            // without one, no key can be found.
            Type t = GetCollectionElementType(collection);
            if (t == null)
            {
                Trace.WriteLine("Unable to find type for collection.");
                return null;
            }

            PropertyInfo[] properties = t.GetProperties();
            return GetKeyProperty(properties);
        }

        internal static PropertyInfo GetKeyProperty(ConfigurationElement element)
        {
            PropertyInfo[] properties = element.GetType().GetProperties();
            return GetKeyProperty(properties);
        }

        /// <summary>
        /// Returns the first property marked IsKey. A key that is not a string throws
        /// NotSupportedException rather than being skipped, because keys are matched as path
        /// segment text.
        /// </summary>
        private static PropertyInfo GetKeyProperty(IEnumerable<PropertyInfo> properties)
        {
            foreach (var p in properties)
            {
                ConfigurationPropertyAttribute[] attribs = GetConfigAttributes(p);

                if (attribs == null)
                {
                    continue;
                }

                foreach (ConfigurationPropertyAttribute a in attribs)
                {
                    if (!a.IsKey)
                    {
                        continue;
                    }

                    if (typeof(string).Equals(p.PropertyType))
                    {
                        return p;
                    }
                    else
                    {
                        throw new NotSupportedException(string.Format("Key property type for collection '{0}' not String", p.DeclaringType.FullName));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the type for a <see cref="ConfigurationElementCollection" />.
        /// </summary>
        /// <param name="collection">The <see cref="ConfigurationElementCollection" />.</param>
        private static Type GetCollectionElementType(ConfigurationElementCollection collection)
        {
            ConfigurationCollectionAttribute[] confCollAttribs = GetConfigurationCollectionAttributes(collection);

            // Only the first attribute is used; the loop returns on its first pass.
            foreach (ConfigurationCollectionAttribute a in confCollAttribs)
            {
                return a.ItemType;
            }

            return null;
        }
    }
}
