/*
 * A settable holder for one gateway, built by GatewayMemberElement.ToGatewayIdentifier; Address
 * stays null when none is configured.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions
{
    using System.Net;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;

    public class GatewayIdentifierBase : IGatewayIdentifier
    {
        public string Name { get; set; }

        public IPAddress Address { get; set; }
    }
}
