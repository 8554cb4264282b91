/*
 * A configuration collection of web service elements, keyed by Uri; each entry becomes one
 * callback endpoint in GatewayClusterElement.ToGatewayCluster.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Abstractions;

    [ConfigurationCollection(typeof(WebServiceElement))]
    public class WebServiceElementCollection : ConfigurationElementCollection<Uri, WebServiceElement>
    {
    }
}
