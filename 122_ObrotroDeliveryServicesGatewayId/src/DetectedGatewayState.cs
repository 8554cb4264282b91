/*
 * Read-only result of gateway detection, holding the configured gateway name and the hostname and
 * address of the identifier that matched. Only the name is required; hostname and address may be
 * null when the identifiers lacked them.
 */
using System;
using System.Net;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public class DetectedGatewayState
    {
        public DetectedGatewayState(string gatewayName, string hostname, IPAddress address)
        {
            if (gatewayName == null)
            {
                throw new ArgumentNullException("gatewayName");
            }

            GatewayName = gatewayName;
            Hostname = hostname;
            Address = address;
        }

        public string GatewayName { get; private set; }

        public string Hostname { get; private set; }

        public IPAddress Address { get; private set; }

        public override string ToString()
        {
            return string.Format("Name: '{0}' IdentifiedAddress:{1} IdentifiedHost:{2}", GatewayName, Address, Hostname);
        }
    }
}
