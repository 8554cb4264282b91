using System.Net;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    /// <summary>
    /// A way to identify a given gateway
    /// </summary>
    public class GatewayIdentifier
    {
        /// <summary>
        /// The setters allow building from configuration. An identifier with neither Name nor
        /// Address never matches.
        /// </summary>
        public GatewayIdentifier()
        {
        }

        public GatewayIdentifier(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Matched exactly against the request's forwarded-for, remote and VIP addresses.
        /// </summary>
        public GatewayIdentifier(IPAddress address)
        {
            Address = address;
        }

        public GatewayIdentifier(string name, IPAddress address)
        {
            Name = name;
            Address = address;
        }

        /// <summary>
        /// IP Address of the gateway identifier
        /// </summary>
        public IPAddress Address { get; set; }

        /// <summary>
        /// Name of the gateway
        /// </summary>
        public string Name { get; set; }
    }
}
