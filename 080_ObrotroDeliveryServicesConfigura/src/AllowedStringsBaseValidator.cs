/*
 * Validates configuration string values against a fixed list of permitted strings and throws
 * ConfigurationErrorsException for anything else. Matching is ordinal, and it is case-sensitive
 * unless the two-argument constructor receives false.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Properties;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public class AllowedStringsBaseValidator : ConfigurationValidatorBase
    {
        readonly List<String> allowed;
        readonly Boolean ignoreCase;

        /// <summary>
        /// Passes caseSensitive = true to the other constructor, so this form only accepts exact
        /// matches.
        /// </summary>
        public AllowedStringsBaseValidator(params String[] allowedStrings) : this(true, allowedStrings)
        {
        }

        public AllowedStringsBaseValidator(Boolean caseSensitive, params String[] allowedStrings)
        {
            allowed = new List<String>(allowedStrings);
            ignoreCase = !caseSensitive;
        }

        public override Boolean CanValidate(Type type)
        {
            return (type == typeof (String));
        }

        public override void Validate(Object value)
        {
            var input = value as String;
            // A non-string value casts to null, so it fails the same way as an empty one. An empty
            // string is rejected even when it appears in the allowed list.
            if ((String.IsNullOrEmpty(input)) || (!Contains(input)))
            {
                Trace.TraceError("{0} is not an allowed value", input);
                throw new ConfigurationErrorsException(String.Format(Resources.ValueNotAllowedFormat, input));
            }
        }

        private Boolean Contains(String value)
        {
            if (!ignoreCase)
                return allowed.Contains(value);
            return allowed.Contains(value, StringComparer.OrdinalIgnoreCase);
        }
    }
}
