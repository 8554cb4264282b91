using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    /// <summary>
    /// Provides generic methods for creating <see cref="ConfigurationException"/>s with good error data.
    /// </summary>
    public static class ConfigurationExceptionFactory
    {
        private const string ElementInvalidId = "InvalidConfigurationElement";
        private const string ElementMissingId = "SectionMissing";
        private const string ElementPathKey = "Path";
        private const string ConfigFileKey = "ConfigFile";
        private const string LineNumberKey = "LineNumber";

        /// <summary>
        /// Creates an exceptionf ro an invalid element found in a configuration section..
        /// </summary>
        /// <param name="element">The invalid element.</param>
        /// <returns>A configuration exception.</returns>
        public static ConfigurationException ExceptionForInvalidElement(ConfigurationElement element)
        {
            return ExceptionForInvalidElement(element, null);
        }

        /// <summary>
        /// Creates an exception for an invalid element found in a configuration section with a known path.
        /// </summary>
        /// <param name="element">The invalid element.</param>
        /// <param name="path">The path of the invalid element.</param>
        /// <returns>A configuration exception.</returns>
        public static ConfigurationException ExceptionForInvalidElement(ConfigurationElement element, String path)
        {
            // The exception message is the identifier string itself; details travel in the Data
            // dictionary.
            var exception = new ConfigurationErrorsException(ElementInvalidId);

            // The path is recorded only when one is given, so a null or empty path leaves no Path
            // key.
            if (!String.IsNullOrEmpty(path))
            {
                exception.Data[ElementPathKey] = path;
            }

            // Source file and line number are added only when element information exists, so a
            // null element still yields an exception.
            if (element != null && element.ElementInformation != null)
            {
                var elementInformation = element.ElementInformation;
                exception.Data[ConfigFileKey] = elementInformation.Source;
                exception.Data[LineNumberKey] = elementInformation.LineNumber;
            }

            return exception;
        }

        /// <summary>
        /// Creates an exception for a missing configuration element without a known path.
        /// </summary>
        /// <param name="path">The path of the missing element.</param>
        /// <returns>A configuration exception.</returns>
        public static ConfigurationException ExceptionForMissingElement(String path)
        {
            // The path is stored even when null, unlike the invalid element case.
            return new ConfigurationErrorsException(ElementMissingId)
            {
                Data =
                    {
                        {ElementPathKey, path}
                    }
            };
        }
    }
}
