/*
 * Describes one known gateway: a required, non-empty name and the identifiers, hostnames and/or IP
 * addresses, by which requests passing through it are recognised.
 */
using System;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    /// <summary>
    /// A gateway configuration
    /// </summary>
    public class GatewayConfiguration
    {
        public GatewayConfiguration(string gatewayName, params GatewayIdentifier[] identifiers)
        {
            if (string.IsNullOrEmpty(gatewayName))
            {
                throw new ArgumentNullException("gatewayName");
            }
            if (identifiers == null)
            {
                throw new ArgumentNullException("identifiers");
            }

            GatewayName = gatewayName;
            // The array is stored as given; an empty array is accepted, but such a gateway has no
            // identifier to match and is never detected.
            Identifiers = identifiers;
        }

        /// <summary>
        /// Name of the gateway
        /// </summary>
        public string GatewayName { get; private set; }

        /// <summary>
        /// Identifiers of the gateway
        /// </summary>
        public GatewayIdentifier[] Identifiers { get; private set; }
    }
}
