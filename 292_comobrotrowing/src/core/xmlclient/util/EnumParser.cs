using System;
using System.Collections.Generic;

namespace com.obrotro.wing.core.xmlclient.util {
    /// <summary>
    /// OOP for serializing/deserializing enum values.
    /// 
    /// Mono doesn't have a locale version of the Enum.TryParse()
    /// or Enum.Parse() functions so we implement it
    /// through this helper.
    /// </summary>
    /// <typeparam name="TEnum">Enum type to handle.</typeparam>
    public class EnumParser<TEnum> {
        /// <summary>
        /// Static per closed generic type, so every parser for the same TEnum shares one table and
        /// each Initialize call adds to it.
        /// </summary>
        private static readonly Dictionary<String, TEnum> stringToValueLookup = new Dictionary<String, TEnum>();
        private static readonly Dictionary<TEnum, String> valueToStringLookup = new Dictionary<TEnum, String>();

        /// <summary>
        /// Parse a string into an enum value.
        /// </summary>
        /// <param name="stringValue"></param>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public bool TryParse(String stringValue, out TEnum enumValue) {
            enumValue = default(TEnum);

            // Lookup is case-sensitive with the default string comparer; null input returns false.
            return stringValue != null &&
                EnumParser<TEnum>.stringToValueLookup.TryGetValue(stringValue, out enumValue);
        }

        /// <summary>
        /// Parse a string into an enum value. Unrecognized values will fall through to the default & return true.
        /// </summary>
        /// <param name="stringValue"></param>
        /// <param name="defaultEnum"></param>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public bool TryParse(String stringValue, TEnum defaultEnum, out TEnum enumValue) {
            enumValue = default(TEnum);

            var result = stringValue != null && 
                EnumParser<TEnum>.stringToValueLookup.TryGetValue(stringValue, out enumValue);
            if (!result) {
                enumValue = defaultEnum;
                result = true;
            }

            return true;
        }

        /// <summary>
        /// Format the given enum value into its string representation.
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">enum value is not in the lookup table.</exception>
        public String Format(TEnum enumValue) {
            String stringValue;
            if(! EnumParser<TEnum>.valueToStringLookup.TryGetValue(enumValue, out stringValue)) {
                // Thrown for values with no string mapping, including values never passed to
                // Initialize.
                throw new ArgumentOutOfRangeException(enumValue.ToString());
            }

            return stringValue;
        }

        /// <summary>
        /// Later pairs overwrite earlier ones with the same key or value, so mappings must be
        /// one-to-one for round trips to hold.
        /// </summary>
        protected static void Initialize(IDictionary<String, TEnum> pairings) {
            foreach (var pair in pairings) {
                EnumParser<TEnum>.stringToValueLookup[pair.Key] = pair.Value;
                EnumParser<TEnum>.valueToStringLookup[pair.Value] = pair.Key;
            }
        }
    }
}
