/*
 * Reports two detection failures as warnings to both the tracer and the logging system: a via
 * hostname that matched no configured gateway, and a non-empty gateway header with no gateway
 * found by address. Both methods gather the same request values and pick one of two resource
 * formats depending on whether any gateway names are configured.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.GatewayIdentification.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Logger = Obrotro.DeliveryServices.Logging.Common.Logger;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public static class GatewayLogger
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Both event codes are logged under this GatewayDetection category; the two codes below
        /// tell the failure kinds apart within it.
        /// </summary>
        [LoggingCategory("GatewayDetection")] 
        public static readonly short Category = 2007;
        public static readonly short GatewayUntrustedCode = 1;
        public static readonly short GatewayExpectedButNotDetectedCode = 2;

        public static void LogGatewayExpectedButNotDetectedWarning(
            string serviceName, GatewayContext context, string[] gatewayNames)
        {
            // A null context yields empty strings, so the warning is still logged without request
            // data.
            string clientIP = context != null ? context.RemoteAddress : string.Empty;
            string obrotroVia = context != null ? context.ObrotroVia : string.Empty;
            string obrotroViaVip = context != null ? context.ObrotroViaVip : string.Empty;
            string incomingGatewayName = context != null ? context.ObrotroGateway : string.Empty;
            string forwardedFor = context != null ? context.ForwardedFor : string.Empty;

            // The configured-gateways format takes the joined gateway names as an extra second
            // argument, shifting the request values one position later than in the other format.
            var message = gatewayNames.IsNullOrEmpty()
                ? string.Format(Resources.GatewayExpectedButNotFoundNoGatewaysConfigured, serviceName, incomingGatewayName, obrotroVia, obrotroViaVip, clientIP, forwardedFor)
                : string.Format(Resources.GatewayExpectedButNotFound, serviceName, gatewayNames.ToArrayString(), incomingGatewayName, obrotroVia, obrotroViaVip, clientIP, forwardedFor);

            tracer.WriteWarning(message);
            Logger.LogMessage(GatewayExpectedButNotDetectedCode, Category, Logging.Common.MessageType.Warning, null, message);
        }

        public static void LogGatewayUntrusted(string serviceName, GatewayContext context, string[] gatewayNames)
        {
            // Same null-context handling as the warning above.
            string clientIP = context != null ? context.RemoteAddress : string.Empty;
            string obrotroVia = context != null ? context.ObrotroVia : string.Empty;
            string obrotroViaVip = context != null ? context.ObrotroViaVip : string.Empty;
            string incomingGatewayName = context != null ? context.ObrotroGateway : string.Empty;
            string forwardedFor = context != null ? context.ForwardedFor : string.Empty;

            var message = gatewayNames.IsNullOrEmpty()
                ? string.Format(Resources.GatewayUntrustedNoGatewaysConfigured, serviceName, incomingGatewayName, obrotroVia, obrotroViaVip, clientIP, forwardedFor)
                : string.Format(Resources.GatewayUntrusted, serviceName, gatewayNames.ToArrayString(), incomingGatewayName, obrotroVia, obrotroViaVip, clientIP, forwardedFor);

            tracer.WriteWarning(message);
            Logger.LogMessage(GatewayUntrustedCode, Category, Logging.Common.MessageType.Warning, null, message);
        }
    }
}
