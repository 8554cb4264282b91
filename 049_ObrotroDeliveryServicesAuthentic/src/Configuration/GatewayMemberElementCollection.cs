/*
 * A configuration collection of gateway member elements, keyed by string: the member name that
 * GatewayMemberElement marks as its key.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Abstractions;

    [ConfigurationCollection(typeof(GatewayMemberElement))]
    public class GatewayMemberElementCollection : ConfigurationElementCollection<string, GatewayMemberElement>
    {
    }
}
