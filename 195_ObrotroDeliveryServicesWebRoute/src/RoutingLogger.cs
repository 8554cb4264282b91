/*
 * Logs a missing or invalid routing configuration section as an error under the Routing category,
 * using the localised text from RoutingLocaliser.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Web.Route
{
    [LoggingConstantsClass]
    public static class RoutingLogger
    {
        /// <summary>
        /// Category and id are internal, so other code in this assembly can refer to the same
        /// values.
        /// </summary>
        [LoggingCategory("Routing")]
        internal const short Category = 2006;

        // The error ids used by Routing.
        internal const short MissingOrInvalidRoutingConfigurationId = 1;

        public static void LogMissingOrInvalidRoutingConfigurationError(string sectionName)
        {
            var errorMessage = RoutingLocaliser.MissingOrInvalidRoutingSection(sectionName);
            Logger.LogMessage(MissingOrInvalidRoutingConfigurationId, Category, MessageType.Error, null, errorMessage);
        }
    }
}
