namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    using System;

    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// Represents the replication settings of a persistent dictionary
    /// </summary>
    public class ReplicationSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ReplicationSettings"/> should replicate.
        /// </summary>
        /// <value>
        ///   <c>true</c> if replicate; otherwise, <c>false</c>.
        /// </value>
        public bool Replicate { get; set; }
        
        /// <summary>
        /// Gets or sets the number of replications per update.
        /// </summary>
        /// <value>
        /// The size of the chunk.
        /// </value>
        public int ChunkSize { get; set; }

        /// <summary>
        /// Gets a value indicating whether replication start is delayed.
        /// </summary>
        public bool IsReplicationStartDelayed
        {
            // Strictly greater than zero: the one-second default gives true, while zero or a
            // negative delay counts as not delayed.
            get { return DelayReplicationStart > TimeSpan.Zero; }
        }
        
        /// <summary>
        /// Gets a value indicating whether periodic replication synchronisation is required.
        /// </summary>
        public bool IsPeriodicallySynchronising
        {
            // Strictly greater than zero: the 30-minute default gives true, while "00:00:00" or a
            // negative period turns periodic synchronisation off.
            get { return SynchronisationPeriod > TimeSpan.Zero; }
        }

        /// <summary>
        /// Gets or sets the time to delay the replication start.
        /// </summary>
        /// <value>
        /// The time to delay the replication start.
        /// </value>
        public TimeSpan DelayReplicationStart { get; set; }
        
        /// <summary>
        /// Gets or sets the period of synchronisation.
        /// </summary>
        /// <value>
        /// The period of synchronisation.
        /// </value>
        public TimeSpan SynchronisationPeriod { get; set; }

        /// <summary>
        /// Gets or sets the endpoint.
        /// </summary>
        /// <value>The endpoint.</value>
        public IEndpoint Endpoint { get; set; }

        /// <summary>
        /// Gets or sets the resolver settings.
        /// </summary>
        /// <value>The resolver settings.</value>
        public IResolverSettings ResolverSettings { get; set; }
    }
}
