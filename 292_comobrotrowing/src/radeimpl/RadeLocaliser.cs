using System;
using com.obrotro.wing.util;
using Private.Properties;

namespace com.obrotro.wing.radeimpl
{
    /// <summary>
    /// Persport has increased the difficulty of localization in a not easily predictable way.
    /// Putting all strings together in ResourceManager is a solution.
    /// </summary>
    public static class RadeLocaliser
    {
        /// <summary>
        /// Return a localized log message for invalid farm configuration.
        /// </summary>
        /// <param name="farmName">Name of the farm for which there is a farm configuration problem. 
        /// If null, whatever is left over after other substitutions is used.</param>
        /// <returns>Localized log message with appropriate substrings inserted.</returns>
        public static string GetInvalidFarmConfigMessage(string farmName)
        {
            // A null farm name becomes "?" so the format call always receives a value for its
            // placeholder.
            return String.Format(RadeImplResources.RadeService_Config_Log_InvalidFarmConfig, farmName ?? "?");
        }

        /// <summary>
        /// Return a localized log message for all XML service calls failed on the farm.
        /// </summary>
        /// <param name="farmName">Name of the farm for which there is a problem. 
        /// If null, whatever is left over after other substitutions is used.</param>
        /// <returns>Localized log message with appropriate substrings inserted.</returns>
        public static string GetAllXmlServicesFailedMessage(string farmName)
        {
            // Same null handling as the farm configuration message: null is replaced by "?" before
            // formatting.
            return String.Format(RadeImplResources.RadeService_XMLService_Log_AllXMLServicesFailed, farmName ?? "?");
        }

        public static string GetXmlServiceFailedMessage()
        {
            // Returned unformatted; the resource string takes no farm name.
            return RadeImplResources.RadeService_XMLService_Log_XmlServiceFailed;
        }

        /// <summary>
        /// Return a localized log message indicating there are no farms configured.
        /// </summary>
        /// <returns>Localized log message.</returns>
        public static string GetNoFarmsConfiguredMessage()
        {
            return RadeImplResources.RadeBuilder_Config_Log_NoFarms;
        }

        /// <summary>
        /// Return a localized log message about there being no file found for validation rules.
        /// </summary>
        /// <returns>Localized log message.</returns>
        public static string GetNoValidationRulesFileMessage()
        {
            return RadeImplResources.RadeService_Config_Log_NoValidationRulesFile;
        }

        /// <summary>
        /// Return a localized log message about there being an invalid validation rule.
        /// </summary>
        /// <returns>Localized log message.</returns>
        public static string GetInvalidValidationRuleMessage()
        {
            return RadeImplResources.RadeService_Config_Log_InvalidValidationRule;
        }
    }
}
