/*
 * A collection of client endpoint elements keyed by their uri, so the collection base identifies
 * each add entry by that uri. ReplicationElement turns its entries into the peers' client
 * endpoints.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration
{
    /// <summary>
    /// The peers to replicate to: &lt;clients&gt;&lt;add uri="net.tcp://…"/&gt;&lt;/clients&gt;, keyed by uri.
    /// </summary>
    [ConfigurationCollection(typeof(ClientEndpointElement))]
    public class ReplicationClientElementCollection : ConfigurationElementCollection<Uri, ClientEndpointElement>
    {
        protected override Uri GetElementKey(ClientEndpointElement element)
        {
            return element.Uri;
        }
    }
}
