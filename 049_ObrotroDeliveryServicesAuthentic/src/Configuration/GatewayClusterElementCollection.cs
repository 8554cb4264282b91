/*
 * A configuration collection of gateway cluster elements, keyed by string: the cluster name that
 * GatewayClusterElement marks as its key.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Abstractions;

    [ConfigurationCollection(typeof(GatewayClusterElement))]
    public class GatewayClusterElementCollection : ConfigurationElementCollection<string, GatewayClusterElement>
    {
    }
}
