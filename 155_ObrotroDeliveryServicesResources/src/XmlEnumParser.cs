namespace Obrotro.DeliveryServices.ResourcesCommon.Parsers
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml.Serialization;

    /// <summary>
    /// Parser for Enum values.
    /// </summary>
    /// <typeparam name="TEnum">the enum being parsed</typeparam>
    public class XmlEnumParser<TEnum> : IParser<TEnum?>
        where TEnum : struct
    {
        /// <summary>
        /// Value to string
        /// </summary>
        private static readonly Dictionary<TEnum, string> VALUE_STRING_LOOKUP;

        /// <summary>
        /// String to value
        /// </summary>
        private static readonly Dictionary<string, TEnum> STRING_VALUE_LOOKUP;

        /// <summary>
        /// Initializes static members of the XmlEnumParser{TEnum} class.
        /// </summary>
        static XmlEnumParser()
        {
            // The tables are built once per closed TEnum type, so each call after that is only a
            // dictionary lookup.
            VALUE_STRING_LOOKUP = new Dictionary<TEnum, string>();
            STRING_VALUE_LOOKUP = new Dictionary<string, TEnum>();
            var enumType = typeof(TEnum);
            var underlyingType = Enum.GetUnderlyingType(enumType);

            // For each enum item
            foreach (var field in enumType.GetFields(BindingFlags.Static | BindingFlags.GetField | BindingFlags.Public))
            {
                // Get the underlying value
                var rawValue = field.GetValue(null);

                // Check that the value converts to the underlying type
                Convert.ChangeType(rawValue, underlyingType);

                // See if we should be using a different name (that requires the attribute)
                string xmlEnumName = null;
                // Only the first XmlEnumAttribute found is used; any later one on the same field
                // is ignored.
                foreach (var customAttribute in field.GetCustomAttributes(true))
                {
                    var xmlEnumAttribute = customAttribute as XmlEnumAttribute;

                    if (null != xmlEnumAttribute)
                    {
                        xmlEnumName = xmlEnumAttribute.Name;
                        break;
                    }
                }

                // Get the value
                var value = (TEnum)rawValue;

                // If we didn't find anything, assume the field name is the value
                xmlEnumName = xmlEnumName ?? Enum.GetName(enumType, rawValue);

                // Record the results
                VALUE_STRING_LOOKUP[value] = xmlEnumName;
                // Later entries overwrite earlier ones here. Two enum names sharing one value,
                // such as A = 1 and B = 1, leave that value formatted by whichever field comes
                // last, while both names still parse.
                STRING_VALUE_LOOKUP[xmlEnumName] = value;
            }
        }

        /// <summary>
        /// Parse the value of the enum for the given string.
        /// </summary>
        /// <param name="textValue">enum string</param>
        /// <returns>enum value</returns>
        public TEnum? Parse(string textValue)
        {
            TEnum result;
            // The guard is needed because TryGetValue throws on a null key. Matching is ordinal
            // and case-sensitive, so a name differing only in case parses to null.
            if (null != textValue && STRING_VALUE_LOOKUP.TryGetValue(textValue, out result))
            {
                return result;
            }

            // Unknown or null text gives null instead of throwing, which leaves the caller to
            // decide whether a missing value is an error.
            return null;
        }

        /// <summary>
        /// Format the given value.
        /// </summary>
        /// <param name="value">the value to format</param>
        /// <returns>the string version of the value</returns>
        public string Format(TEnum? value)
        {
            if (!value.HasValue)
                return null;
            // The indexer throws KeyNotFoundException for a value with no named field, for example
            // a flags combination or a cast integer.
            return VALUE_STRING_LOOKUP[value.Value];
        }
    }
}
