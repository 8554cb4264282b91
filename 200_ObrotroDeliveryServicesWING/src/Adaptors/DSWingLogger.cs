/*
 * Writes this assembly's log entries under one fixed logging category. Configuration-section
 * failures become localised ERROR messages with fixed event codes, and other messages pass through
 * with an event id chosen by the caller. Each method builds its text through DSWingLocaliser and
 * hands it to Logger.LogMessage.
 */
using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.WING.Helpers;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    [LoggingConstantsClassAttribute]
    public class DSWingLogger
    {
        /// <summary>
        /// Every message logged here uses this category, including those sent through
        /// LogWingMessage.
        /// </summary>
        [LoggingCategoryAttribute("Delivery Services WING")]
        public static readonly short Category = 4;

        /// <summary>
        /// The three codes 12000, 12001 and 12002 tell apart a missing section, a section of the
        /// wrong type and a failure while building from the section.
        /// </summary>
        private const short MissingWingConfigurationSectionCode = 12000;
        private const short InvalidWingConfigurationSectionCode = 12001;
        private const short WingConfigurationParsingErrorCode = 12002;

        internal static void LogWingMessage(short wingEventId, MessageType messageType, Exception throwable, String message)
        {
            Logger.LogMessage(wingEventId, Category, messageType, throwable, message);
        }

        public static void LogMissingWingConfigurationSection(String sectionName)
        {
            var message = DSWingLocaliser.MissingWingConfigurationSection(sectionName);
            Logger.LogMessage(MissingWingConfigurationSectionCode, Category, MessageType.ERROR, null, message);
        }

        public static void LogInvalidWingConfigurationSection(String sectionName)
        {
            var message = DSWingLocaliser.InvalidWingConfigurationSection(sectionName);
            Logger.LogMessage(InvalidWingConfigurationSectionCode, Category, MessageType.ERROR, null, message);
        }

        /// <summary>
        /// Only this method attaches the exception to the log entry; the other two pass null.
        /// </summary>
        public static void LogWingConfigurationParsingError(String sectionName, Exception exception)
        {
            var message = DSWingLocaliser.WingConfigurationParsingError(sectionName, exception);
            Logger.LogMessage(WingConfigurationParsingErrorCode, Category, MessageType.ERROR, exception, message);
        }
    }
}
