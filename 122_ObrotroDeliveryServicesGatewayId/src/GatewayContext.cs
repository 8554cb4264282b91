/*
 * Carries the raw request values used for gateway detection, each possibly null; ToString lays
 * them out one per tab-indented line for verbose tracing.
 */
namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public class GatewayContext
    {
        public string RemoteAddress { get; set; }
        public string ObrotroVia { get; set; }
        public string ObrotroViaVip { get; set; }
        public string ObrotroGateway { get; set; }
        public string ForwardedFor { get; set; }

        public override string ToString()
        {
            return string.Format("\tXObrotroGateway={0}\r\n\tXObrotroVia={1}\r\n\tXObrotroViaVip={2}\r\n\tXForwardedFor={3}\r\n\tRemoteAddr={4}", ObrotroGateway, ObrotroVia, ObrotroViaVip, ForwardedFor, RemoteAddress);
        }
    }
}
