/*
 * Builds error messages about WING configuration sections by filling format strings from resources
 * with the section name and, for parsing errors, a description taken from the exception.
 */
using System;
using System.Globalization;
using System.Linq;
using com.obrotro.wi.config;
using Obrotro.DeliveryServices.WING.Properties;

namespace Obrotro.DeliveryServices.WING.Helpers
{
    public static class DSWingLocaliser
    {
        public static string MissingWingConfigurationSection(string sectionName)
        {
            var format = Resources.MissingWingConfigurationSection;
            // The one-element array is passed as string.Format's params argument list, so the
            // section name fills placeholder {0}.
            return string.Format(CultureInfo.CurrentCulture, format, new []{sectionName});
        }

        public static string InvalidWingConfigurationSection(string sectionName)
        {
            var format = Resources.InvalidWingConfigurationSection;
            return string.Format(CultureInfo.CurrentCulture, format, new[] { sectionName });
        }

        /// <summary>
        /// A ConfigurationException is described through CreateDescription, which returns its
        /// Message; any other exception uses Message directly. Unlike the other two methods, this
        /// format call passes no culture.
        /// </summary>
        public static string WingConfigurationParsingError(string sectionName, Exception exception)
        {
            var format = Resources.WingConfigurationParsingError;
            string description = exception.Message;
            if(exception is ConfigurationException)
            {
                description = CreateDescription((ConfigurationException) exception);
            }
            return string.Format(format, sectionName, description);
        }

        private static string CreateDescription(ConfigurationException exception)
        {
            if (exception  == null)
                return string.Empty;
            
            return exception.Message;
        }

        /// <summary>
        /// Joins values as text: null or empty input gives an empty string, one value gives its
        /// text alone, and several give a bracketed comma list; for example {"a", null, 3} gives
        /// "[a,,3]".
        /// </summary>
        private static string CreateArgumentsString(object[] objects)
        {
            if(objects == null || objects.Length == 0)
            {
                return string.Empty;
            }
            if (objects.Length == 1)
            {
                return ToStringSafe(objects[0]);
            }
            var asText = objects.Select(obj => ToStringSafe(obj)).ToArray();
            return "[" + string.Join(",", asText) + "]";
        }
        /// <summary>
        /// A null value becomes an empty string.
        /// </summary>
        private static string ToStringSafe(object obj)
        {
            return obj == null ? string.Empty : obj.ToString();
        }
    }
}
