namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    using System;

    /// <summary>
    /// Represents the persistence settings of a persistent dictionary.
    /// </summary>
    public class PersistentDictionarySettings
    {
        /// <summary>
        /// Gets or sets the path to the file where the persistent dictionary should be read from and be saved to.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the time period before automatically flushing the persistent dictionary.
        /// </summary>
        /// <value>
        /// The flush.
        /// </value>
        public TimeSpan FlushInterval { get; set; }

        /// <summary>
        /// Gets or sets the replication settings.
        /// </summary>
        /// <value>
        /// The replication settings.
        /// </value>
        public ReplicationSettings ReplicationSettings { get; set; }
    }
}
