/*
 * A configuration section whose required replication element yields the peer resolution settings.
 * PeerResolverSettings builds a new PeerResolverSettingsBase on every read, so separate callers
 * get separate objects.
 */
using System.Configuration;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Abstractions;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration
{
    /// <summary>
    /// The peer resolution service's section (obrotro.deliveryservices/peerResolver).
    /// </summary>
    public class PeerResolverSection : ConfigurationSection
    {
        private const string ReplicationPropertyName = "replication";

        /// <summary>
        /// Marked required, so the configuration system rejects a section that has no replication
        /// element.
        /// </summary>
        [ConfigurationProperty(ReplicationPropertyName, IsRequired = true)]
        public ReplicationElement Replication
        {
            get { return (ReplicationElement)this[ReplicationPropertyName]; }
            set { this[ReplicationPropertyName] = value; }
        }

        public IPeerResolverSettings PeerResolverSettings
        {
            get { return new PeerResolverSettingsBase { ReplicationSettings = Replication.ReplicationSettings }; }
        }
    }
}
