/*
 * Header names read when building a gateway context; the forwarded-for name is taken from the
 * shared request extensions, so both places use the same header.
 */
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public static class GatewayHttpConstants
    {
        public static readonly string XObrotroViaHeaderName = "X-Obrotro-Via";
        public static readonly string XObrotroViaVipHeaderName = "X-Obrotro-Via-VIP";
        public static readonly string XObrotroGatewayHeaderName = "X-Obrotro-Gateway";
        public static readonly string XForwardedForHeaderName = HttpRequestBaseExtensions.XForwardedForHeaderName;
    }
}
