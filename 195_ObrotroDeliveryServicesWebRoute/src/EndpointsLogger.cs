/*
 * Writes endpoint configuration problems to the shared Logger, pairing each localised message from
 * EndpointsLocaliser with its own message id under the Endpoints category.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Web.Route
{
    [LoggingConstantsClass]
    public static class EndpointsLogger
    {
        /// <summary>
        /// Every message here is logged under this category, and the ids below number the
        /// individual messages within it.
        /// </summary>
        [LoggingCategory("Endpoints")]
        private const short Category = 2005;
        private const short EmptyEndpointId = 1;
        private const short MultipleEndpointsForId = 2;
        private const short EndpointWithProtocolsButNoId = 3;
        
        public static void LogEmptyEndpointIdIgnoredWarning()
        {
            var errorMessage = EndpointsLocaliser.IgnoringEmptyEndpointId();
            Logger.LogMessage(EmptyEndpointId, Category, MessageType.Warning, null, errorMessage);
        }

        public static void LogIgnoringProtocolsWithNoEndpointIdWarning()
        {
            var errorMessage = EndpointsLocaliser.IgnoringProtocolsWithNoEndpointId();
            Logger.LogMessage(EndpointWithProtocolsButNoId, Category, MessageType.Warning, null, errorMessage);
        }
        
        public static void LogMultipleEndpointsForId(string endpointId)
        {
            var errorMessage = EndpointsLocaliser.MultipleEndpointsForId(endpointId);
            // Duplicate ids are logged as an error rather than a warning, and RoutingSectionParser
            // follows this call by throwing a ConfigurationErrorsException.
            Logger.LogMessage(MultipleEndpointsForId, Category, MessageType.Error, null, errorMessage);
        }
    }
}
