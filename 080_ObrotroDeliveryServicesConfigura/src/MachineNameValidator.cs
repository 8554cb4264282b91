/*
 * Validates machine names. A value must be a non-empty string containing none of a fixed set of
 * punctuation, space and underscore characters, and it must then also pass the path name check
 * inherited from PathNameValidator.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Diagnostics;
using Obrotro.DeliveryServices.Configuration.Properties;
using System.Linq;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public class MachineNameValidator : PathNameValidator
    {
        [Localizable(false)]
        readonly List<String> InvalidChars = new List<String>
        {
            "/", @"\", "[", "]", ":", ";", "|", "<", ">", "+", "=", ",", "?", "*", "_", "#",
            "$", "%", "^", "\"", " "
        };

        public override void Validate(object value)
        {
            var input = value as String;
            // The character check runs before the inherited path check. For example, "web_01"
            // fails here with ValueNotAllowedFormat and never reaches the path check.
            if (String.IsNullOrEmpty(input) || ContainsInvalidChar(input))
            {
                Trace.TraceError("{0} is not an allowed value", input);
                throw new ConfigurationErrorsException(String.Format(Resources.ValueNotAllowedFormat, input));
            }

            base.Validate(input);
        }

        private Boolean ContainsInvalidChar(String value)
        {
            return InvalidChars.Any(value.Contains);
        }
    }
}
