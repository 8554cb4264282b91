/*
 * Maps the replication element's replicate attribute, listener element and clients collection onto
 * a ReplicationSettingsBase. The element properties are read through the base indexer under the
 * names held in the constants, so a constant and its attribute name must match the XML. The
 * settings object is built fresh on each read of ReplicationSettings rather than being cached.
 */
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Abstractions;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration
{
    /// <summary>
    /// &lt;replication replicate="true"&gt;&lt;listener …/&gt;&lt;clients&gt;…&lt;/clients&gt;&lt;/replication&gt;
    /// </summary>
    public class ReplicationElement : ConfigurationElement
    {
        private const string ReplicatePropertyName = "replicate";

        private const string ListenerPropertyName = "listener";

        private const string ClientsPropertyName = "clients";

        /// <summary>
        /// Optional, so a replication element without the attribute reads as false.
        /// </summary>
        [ConfigurationProperty(ReplicatePropertyName, IsRequired = false, DefaultValue = false)]
        public bool Replicate
        {
            get { return (bool)this[ReplicatePropertyName]; }
            set { this[ReplicatePropertyName] = value; }
        }

        /// <summary>
        /// Required, so a replication element without a listener fails when the configuration
        /// loads.
        /// </summary>
        [ConfigurationProperty(ListenerPropertyName, IsRequired = true)]
        public EndpointElement Listener
        {
            get { return (EndpointElement)this[ListenerPropertyName]; }
            set { this[ListenerPropertyName] = value; }
        }

        /// <summary>
        /// Has no setter, so the collection can only be filled from the configuration's clients
        /// element and not assigned in code.
        /// </summary>
        [ConfigurationProperty(ClientsPropertyName, IsRequired = false)]
        public ReplicationClientElementCollection Clients
        {
            get { return (ReplicationClientElementCollection)this[ClientsPropertyName]; }
        }

        public IReplicationSettings ReplicationSettings
        {
            get
            {
                // Each read builds a new settings object, and the client endpoints are gathered
                // into a new list taken in entry order.
                return new ReplicationSettingsBase
                       {
                           Replicate = Replicate,
                           Listener = Listener.Endpoint,
                           ClientEndpoints = Clients.Entries().Select(client => client.ClientEndpoint).ToList()
                       };
            }
        }
    }
}
