/*
 * Reports attribute configuration failures twice: once to the shared security-message tracer and
 * once through Logger. The Logger entry carries a numeric message code under a common category and
 * uses localised resource text. Code 1 marks a controller missing an interface, and code 2 marks a
 * missing token manager.
 */
using System;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Security.Messages.Attributes.Helpers
{
    [LoggingConstantsClassAttribute]
    public static class MessageAttributeLogger
    {
        /// <summary>
        /// Category 6 is passed with both message codes below, so the two kinds of failure are
        /// grouped together in the log.
        /// </summary>
        [LoggingCategoryAttribute("Obrotro Authentication Message Attributes")]
        public static readonly short Category = 6;

        private const short ControllerWrongTypeCode = 1;

        private const short TokenManagerNotFoundCode = 2;

        private static readonly Tracer tracer = MessageAttributeTracer.Tracer;

        public static void ControllerWrongType(object controller, Type expected)
        {
            tracer.WriteError("[MessageAttributeLogger] The controller of type: {0} does not implement: {1}", controller.GetType().FullName, expected.FullName);
            Logger.LogMessage(ControllerWrongTypeCode, Category, MessageType.Error, null, MessageAttributeLocaliser.ControllerWrongType(controller, expected));
        }

        public static void TokenManagerNotFound()
        {
            tracer.WriteError("[MessageAttributeLogger] The Token Manager was not found");
            Logger.LogMessage(TokenManagerNotFoundCode, Category, MessageType.Error, null, Properties.Resources.TokenManagerNotFound);
        }
    }
}
