/*
 * A settable holder for one gateway cluster, built by GatewayClusterElement.ToGatewayCluster from
 * its members and callback web services.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;

    public class GatewayClusterBase : IGatewayCluster
    {
        public string Name { get; set; }

        public IEnumerable<IGatewayIdentifier> Members { get; set; }

        public WebServiceEndpoints WebServices { get; set; }
    }
}
