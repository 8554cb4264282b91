using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using Obrotro.DeliveryServices.Localisation.Properties;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// A configuration validator used to validate CultureInfo settings
    /// </summary>
    public class CultureInfoValidator : ConfigurationValidatorBase
    {
        /// <summary>
        /// Indicates if the type is System.String
        /// </summary>
        /// <param name="type">
        /// The type of the value to validate.
        /// </param>
        /// <returns>
        /// true if <paramref name="type"/> is System.String, false otherwise.
        /// </returns>
        public override bool CanValidate(Type type)
        {
            // Only string-typed configuration properties are checked by this validator.
            return type == typeof(string);
        }

        /// <summary>
        /// Determines whether the specified value is a non-empty string representing a valid culture info
        /// </summary>
        /// <param name="value">
        /// The value to validate.
        /// </param>
        /// <exception cref="T:System.Configuration.ConfigurationErrorsException">
        /// Indicates that the specified value is null, empty or an invalid culture info.
        /// </exception>
        public override void Validate(object value)
        {
            var sourceValue = value as string;
            if (string.IsNullOrEmpty(sourceValue) || !IsValidCultureInfoString(sourceValue))
            {
                Trace.TraceError("'{0}' is not a valid locale", sourceValue);
                throw new ConfigurationErrorsException(string.Format(Resources.IllegalLocaleString, sourceValue));
            }
        }

        private static bool IsValidCultureInfoString(string value)
        {
            try
            {
                // Any exception from the constructor counts as invalid. Unlike
                // LocaleUtilities.GetCulture, no characters are filtered and codes are not cut to
                // two parts, so the two can judge the same string differently.
                new CultureInfo(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
