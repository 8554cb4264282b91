/*
 * Reports a protocol choice that was dropped because its named request filter could not be found,
 * writing the same event to two places. The static constructor takes the shared authentication
 * tracer from AuthTracer once, before any report can run. ChoiceRequestFilterNotFound then writes
 * to that tracer and to Logger under category 1006.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics
{
    using System;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Logging.Interfaces;

    [LoggingConstantsClass]
    public static class AuthFrameworkLogger
    {
        /// <summary>
        /// Event code passed to Logger.LogMessage; the logging category below groups it.
        /// </summary>
        private const Int16 ChoiceRequestFilterNotFoundFailedCode = 1;

        private static readonly Tracer FrameworkTracer;

        [LoggingCategory("Obrotro Authentication Framework")]
        public static readonly Int16 AuthenticationFrameworkCategory = 1006;

        static AuthFrameworkLogger()
        {
            FrameworkTracer = AuthTracer.Tracer;
        }

        public static void ChoiceRequestFilterNotFound(string protocol, string requestFilterName, Exception ex)
        {
            // The trace line embeds the full exception text after a line break.
            FrameworkTracer.WriteError(String.Format("Protocol {0} NOT added to the available choices, due to error finding IChoicesFilter named: {1}\r\n{2}",
                protocol, requestFilterName, ex));

            // The logged message takes its format from resources and fills in only the protocol
            // and filter name, passing the exception as its own argument.
            Logger.LogMessage(ChoiceRequestFilterNotFoundFailedCode, AuthenticationFrameworkCategory, MessageType.Error, ex,
                String.Format(Properties.Resources.ChoiceRequestFilterNotFoundFormat,
                protocol, requestFilterName));
        }
    }
}
