/*
 * Moves the keywords and name=value properties written after a KEYWORDS: marker in a resource's
 * description into the resource's keyword and property lists, with DescriptionParser doing the
 * split.
 */
using System;
using System.Collections.Generic;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core.resourceconverters
{
    public class DescriptionConverter
    {
        public void Convert(Resource resource)
        {
            var parser = new DescriptionParser();
            var originalDescription = resource.GetDescription();
            // A null or empty description leaves the resource untouched, including its original
            // description.
            if (string.IsNullOrEmpty(originalDescription))
            {
                // No description to convert
                return;
            }

            var parsed = parser.ParseDescription(resource.GetDescription());

            // Without a marker, or when parsing fails, the parser returns the raw text and null
            // lists, so the description stays the same and both merges keep the existing values.
            resource.SetOriginalDescription(originalDescription);
            resource.SetDescription(parsed.CleanedDescription);
            resource.SetKeywords(CombineKeywords(resource.GetKeywords(), parsed.Keywords));
            resource.SetProperties(CombineProperties(resource.GetProperties(), parsed.Properties));
        }

        /// <summary>
        /// An extra property is added only under a name not already present, so existing properties
        /// win; when either side is null the other is returned as is.
        /// </summary>
        private static PropertyValues CombineProperties(PropertyValues originalProperties, PropertyValues extraProperties)
        {
            if (originalProperties == null || extraProperties == null)
            {
                return originalProperties ?? extraProperties;
            }

            var props = originalProperties.ToDictionary();
            foreach (var kvp in extraProperties.ToDictionary())
            {
                if (!props.ContainsKey(kvp.Key))
                {
                    props.Add(kvp.Key, kvp.Value);
                }
            }

            return new PropertyValues(props);
        }

        private static IEnumerable<string> CombineKeywords(string[] originalKeywords, string[] extraKeywords)
        {
            if (originalKeywords == null || extraKeywords == null)
            {
                return originalKeywords ?? extraKeywords;
            }

            // Keywords are concatenated, existing ones first, without removing repeats: [a] and
            // [b, a] give [a, b, a].
            var combinedKeywords = new string[originalKeywords.Length + extraKeywords.Length];
            Array.Copy(originalKeywords, 0, combinedKeywords, 0, originalKeywords.Length);
            Array.Copy(extraKeywords, 0, combinedKeywords, originalKeywords.Length, extraKeywords.Length);
            return combinedKeywords;
        }
    }
}
