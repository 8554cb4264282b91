/*
 * Flattens an object's configuration properties into a string-to-string dictionary by reflection.
 * Each public property with ConfigurationPropertyAttribute and without
 * DictionaryIgnorePropertyAttribute contributes one way or another. Nested dictionary providers
 * are merged in, array providers are joined with commas under one key, and other values are stored
 * as their string form.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Helper methods for IDictionaryProvider
    /// </summary>
    public static class DictionaryProviderHelper
    {
        public static IDictionary<String, String> GetDictionary(Object source)
        {
            var result = new Dictionary<String, String>();

            var properties = source.GetType().GetProperties();
            foreach (var property in properties)
            {
                var ignore = HasCustomAttribute<DictionaryIgnorePropertyAttribute>(property, true);
                if (ignore)
                    continue;

                var configProperty = FirstCustomAttribute<ConfigurationPropertyAttribute>(property, true);
                // Properties without ConfigurationPropertyAttribute never contribute an entry.
                if (configProperty != null)
                {
                    var dictAttribute = FirstCustomAttribute<DictionaryAttributeAttribute>(property, true);
                    // A DictionaryAttributeAttribute Name overrides the configuration name as the
                    // key. For example, a property configured as "timeout" and tagged
                    // [DictionaryAttribute("Timeout")] is stored under "Timeout". Dictionary.Add
                    // throws if two properties end up with the same key.
                    var key = (dictAttribute != null) ? dictAttribute.Name : configProperty.Name;
                    var propertyType = property.PropertyType;
                    var propertyValue = property.GetValue(source, null);

                    if (typeof(IDictionaryProvider).IsAssignableFrom(propertyType))
                    {
                        var dictionaryProvider = (IDictionaryProvider)propertyValue;
                        // The nested provider's entries are merged flat under their own keys, and
                        // this property's key is not used.
                        result.AddAll(dictionaryProvider.ToDictionary());
                    }
                    else if (typeof(IDictionaryArrayProvider).IsAssignableFrom(propertyType))
                    {
                        var arrayProvider = (IDictionaryArrayProvider)propertyValue;
                        if (arrayProvider != null)
                        {
                            var values = arrayProvider.ToArray();
                            if (values != null)
                            {
                                var includeIfEmpty = (dictAttribute != null) && dictAttribute.IncludeIfEmpty;
                                // An array such as {"a","b"} becomes "a,b". An empty array is
                                // added as an empty string only when IncludeIfEmpty is set. A null
                                // provider or null array adds nothing.
                                if (values.Length > 0 || includeIfEmpty)
                                    result.Add(key, String.Join(",", values));
                            }
                        }
                    }
                    else
                    {
                        var valueStr = propertyValue.ToString();
                        // Values whose string form is empty get no key at all.
                        if (!String.IsNullOrEmpty(valueStr))
                            result.Add(key, valueStr);
                    }

                }
            }
            return result;

        }

        static T FirstCustomAttribute<T>(ICustomAttributeProvider attributeProvider, Boolean inherit) where T : class
        {
            var attributes = attributeProvider.GetCustomAttributes(typeof (T), inherit);
            // Only the first matching attribute is returned, or null when there is none.
            return (attributes.Length > 0) ? (attributes[0] as T) : default(T);
        }

        static bool HasCustomAttribute<T>(ICustomAttributeProvider attributeProvider, bool inherit) where T : class
        {
            var attributes = attributeProvider.GetCustomAttributes(typeof(T), inherit);
            return (attributes.Length > 0);
        }

    }
}
