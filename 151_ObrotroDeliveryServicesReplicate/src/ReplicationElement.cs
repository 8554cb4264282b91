namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Wcf.Configuration;

    /// <summary>
    /// Represents the replication configuration element of a persistent dictionary, including the configuration of its underlying WCF node.
    /// </summary>
    public class ReplicationElement : ConfigurationElement
    {
        #region Private Constants

        /// <summary>Name of the delayStart property.</summary>
        private const string DelayReplicationStartPropertyName = "delayStart";

        /// <summary>Name of the periodicSync property.</summary>
        private const string PeriodicSyncPropertyName = "periodicSync";

        /// <summary>Name of the replicate property.</summary>
        private const string ReplicatePropertyName = "replicate";

        /// <summary>Name of the chunkSize property.</summary>
        private const string ChunkSizePropertyName = "chunkSize";

        /// <summary>Name of the endpoint property.</summary>
        private const string EndpointPropertyName = "endpoint";

        /// <summary>Name of the resolver property.</summary>
        private const string ResolverElementName = "resolver";

        #endregion

        /// <summary>
        /// The configured replication settings
        /// </summary>
        private ReplicationSettings replicationSettings;

        /// <summary>
        /// Gets or sets a value indicating whether the persistent dictionary should replicate.
        /// </summary>
        /// <value>
        ///   <c>true</c> if replicate; otherwise, <c>false</c>.
        /// </value>
        [ConfigurationProperty(ReplicatePropertyName, IsRequired = false, DefaultValue = false)]
        public bool Replicate
        {
            // Defaults to false, so replication is off unless replicate="true" is given.
            get { return (bool)this[ReplicatePropertyName]; }
            set { this[ReplicatePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the number of replications per update.
        /// </summary>
        /// <value>
        /// The size of the chunk.
        /// </value>
        [ConfigurationProperty(ChunkSizePropertyName, IsRequired = false, DefaultValue = 100)]
        public int ChunkSize
        {
            // Defaults to 100. No validator is attached, so zero or negative values reach
            // ReplicationSettings unchanged.
            get { return (int)this[ChunkSizePropertyName]; }
            set { this[ChunkSizePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the time to delay the replication start.
        /// </summary>
        /// <value>
        /// The time to delay the replication start.
        /// </value>
        [ConfigurationProperty(DelayReplicationStartPropertyName, IsRequired = false, DefaultValue = "00:00:01")]
        public TimeSpan DelayReplicationStartTime
        {
            // Defaults to one second. "00:00:00" or a negative value makes
            // IsReplicationStartDelayed false.
            get { return (TimeSpan)this[DelayReplicationStartPropertyName]; }
            set { this[DelayReplicationStartPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the period of synchronisation.
        /// </summary>
        /// <value>
        /// The period of synchronisation.
        /// </value>
        [ConfigurationProperty(PeriodicSyncPropertyName, IsRequired = false, DefaultValue = "00:30:00")]
        public TimeSpan SynchronisationPeriod
        {
            // Defaults to 30 minutes. Zero or a negative value makes IsPeriodicallySynchronising
            // false.
            get { return (TimeSpan)this[PeriodicSyncPropertyName]; }
            set { this[PeriodicSyncPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="EndpointElement"/> configuration properties.
        /// </summary>
        /// <value>
        /// The endpoint configuration.
        /// </value>
        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public EndpointElement EndpointSettings
        {
            // Required whenever a replication element is present, even if replicate is false.
            get { return this[EndpointPropertyName] as EndpointElement; }
            set { this[EndpointPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="PeerResolverElement"/> configuration properties.
        /// </summary>
        /// <value>
        /// The resolver configuration.
        /// </value>
        [ConfigurationProperty(ResolverElementName, IsRequired = false)]
        public PeerResolverElement Resolver
        {
            // Optional, unlike the endpoint.
            get { return this[ResolverElementName] as PeerResolverElement; }
            set { this[ResolverElementName] = value; }
        }
        
        /// <summary>
        /// Gets the <see cref="ReplicationSettings"/> from the configuration markup.
        /// </summary>
        public ReplicationSettings ReplicationSettings
        {
            // Built once on first read and cached, so later setter calls do not change it.
            // EndpointSettings and Resolver are dereferenced without null checks. ResolverSettings
            // is taken from the resolver element even when no resolver is configured.
            get { return this.replicationSettings
                    ?? (this.replicationSettings 
                        = new ReplicationSettings
                        {
                            Endpoint = EndpointSettings.Endpoint,
                            ChunkSize = ChunkSize,
                            Replicate = Replicate,
                            DelayReplicationStart = DelayReplicationStartTime,
                            SynchronisationPeriod = SynchronisationPeriod,
                            ResolverSettings = Resolver.ResolverSettings
                        }); }
        }
    }
}
