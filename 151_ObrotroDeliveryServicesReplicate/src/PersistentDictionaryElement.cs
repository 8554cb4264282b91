namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    /// <summary>
    /// Represents a persisted dictionary configuration element.
    /// </summary>
    public class PersistentDictionaryElement : ConfigurationElement
    {
        #region Private Constants

        /// <summary>Name of the name property.</summary>
        private const string NamePropertyName       = "name";

        /// <summary>Name of the location property.</summary>
        private const string LocationPropertyName   = "location";

        /// <summary>Name of the flush interval property.</summary>
        private const string FlushIntervalPropertyName = "flush";

        /// <summary>Name of the replication configuration element.</summary>
        private const string ReplicationElementName = "replication";

        #endregion

        /// <summary>
        /// The configured persistent dictionary settings.
        /// </summary>
        private PersistentDictionarySettings persistentDictionarySettings;

        /// <summary>
        /// Gets or sets the element name.
        /// </summary>
        /// <value>The element name.</value>
        [PathNameProperty]
        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public virtual string Name
        {
            // Name is the collection key, so it also keys PersistentDictionarySettingsDictionary.
            // The "_" default means the value read here is never null.
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the path to the file where this <see cref="PersistentDictionaryElement"/> persistent dictionary should be read from and be saved to.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        [ConfigurationProperty(LocationPropertyName, IsRequired = true)]
        public virtual string Location
        {
            // Required, so an entry without a location attribute fails when it is loaded.
            get { return (string)this[LocationPropertyName]; }
            set { this[LocationPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the time period before automatically flushing the persistent dictionary to persistent storage.
        /// </summary>
        /// <value>
        /// The flush.
        /// </value>
        [ConfigurationProperty(FlushIntervalPropertyName, IsRequired = false, DefaultValue = "00:15:00")]
        public virtual TimeSpan FlushInterval
        {
            // Parsed as a TimeSpan in hh:mm:ss form; the default "00:15:00" is 15 minutes, and
            // "01:30:00" would be 90 minutes.
            get { return (TimeSpan)this[FlushIntervalPropertyName]; }
            set { this[FlushIntervalPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="ReplicationElement"/> configuration properties.
        /// </summary>
        /// <value>
        /// The replication configuration.
        /// </value>
        [ConfigurationProperty(ReplicationElementName, IsRequired = false)]
        public ReplicationElement ReplicationConfiguration
        {
            get { return this[ReplicationElementName] as ReplicationElement; }
            set { this[ReplicationElementName] = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this System.Configuration.ConfigurationElement instance is read only.
        /// </summary>
        /// <returns> true if the element is read only; otherwise, false.</returns>
        public override bool IsReadOnly()
        {
            // Returning false keeps the setters usable after the element has been loaded.
            return false;
        }

        /// <summary>
        /// Gets the <see cref="PersistentDictionarySettings"/> from the configuration markup.
        /// </summary>
        public PersistentDictionarySettings PersistentDictionarySettings
        {
            // Built once on first read and cached. FlushInterval and Location are copied at that
            // moment, so later setter calls do not reach the cached object. ReplicationSettings is
            // the same instance cached by the ReplicationElement, and ReplicationConfiguration is
            // dereferenced without a null check.
            get { return this.persistentDictionarySettings
                    ?? (this.persistentDictionarySettings 
                        = new PersistentDictionarySettings
                        {
                            ReplicationSettings = this.ReplicationConfiguration.ReplicationSettings,
                            Location = this.Location,
                            FlushInterval = this.FlushInterval
                        }); }
        }
    }
}
