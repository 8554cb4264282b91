/*
 * Copies the remote address and four headers from an HTTP request into a gateway context, the
 * input the detector works from.
 */
using System;
using System.Web;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public static class RequestGatewayContextCreator
    {
        public static GatewayContext CreateGatewayContext(HttpRequestBase httpRequest)
        {
            if (httpRequest == null)
            {
                throw new ArgumentNullException("httpRequest");
            }

            // Forwarded-for and via go through the combined CSV helper, matching the detector's
            // comma splitting; the gateway and VIP headers are read as single raw values, null
            // when absent.
            var context = new GatewayContext
                {
                    RemoteAddress = httpRequest.GetRemoteAddress(),
                    ForwardedFor = httpRequest.GetCombinedMultipleCsvHeaderValue(GatewayHttpConstants.XForwardedForHeaderName),
                    ObrotroVia = httpRequest.GetCombinedMultipleCsvHeaderValue(GatewayHttpConstants.XObrotroViaHeaderName),
                    ObrotroGateway = httpRequest.Headers[GatewayHttpConstants.XObrotroGatewayHeaderName],
                    ObrotroViaVip = httpRequest.Headers[GatewayHttpConstants.XObrotroViaVipHeaderName],
                };
            return context;
        }
    }
}
