namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    /// <summary>
    /// Represents a persisted dictionary configuration section.
    /// </summary>
    public class PersistentDictionaryConfigSection : ConfigurationSection
    {
        #region Private Constants

        /// <summary>Name of the location property.</summary>
        private const string LocationPropertyName = "location";

        /// <summary>Name of the replication configuration element.</summary>
        private const string ReplicationElementName = "replication";

        #endregion

        /// <summary>
        /// The configured persistent dictionary settings.
        /// </summary>
        private PersistentDictionarySettings persistentDictionarySettings;

        /// <summary>
        /// Gets or sets the path to the file where this persistent dictionary should be read from and be saved to.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        [ConfigurationProperty(LocationPropertyName, IsRequired = true)]
        public virtual string Location
        {
            // Required, so a section without a location attribute fails when it is loaded.
            get { return (string)this[LocationPropertyName]; }
            set { this[LocationPropertyName] = value; }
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
            // The as cast yields null if the stored value is not a ReplicationElement.
            get { return this[ReplicationElementName] as ReplicationElement; }
            set { this[ReplicationElementName] = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this System.Configuration.ConfigurationSection instance is read only.
        /// </summary>
        /// <returns> true if the section is read only; otherwise, false.</returns>
        public override bool IsReadOnly()
        {
            // Returning false keeps the setters usable after load; a read-only section throws on
            // set.
            return false;
        }

        /// <summary>
        /// Gets the <see cref="PersistentDictionarySettings"/> from the configuration markup.
        /// </summary>
        public PersistentDictionarySettings PersistentDictionarySettings
        {
            // Built once on first read and cached, so later use of the Location or
            // ReplicationConfiguration setters is not reflected. This section has no flush
            // attribute, so FlushInterval is always TimeSpan.Zero here. ReplicationConfiguration
            // is dereferenced without a null check, and reading it also builds and caches that
            // element's ReplicationSettings.
            get { return this.persistentDictionarySettings
                ?? (this.persistentDictionarySettings
                        = new PersistentDictionarySettings
                        {
                            ReplicationSettings = this.ReplicationConfiguration.ReplicationSettings,
                            Location = this.Location
                        }); }
        }

        /// <summary>
        /// Gets a <see cref="PersistentDictionaryConfigSection"/> from the configuration file.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns>A <see cref="PersistentDictionaryConfigSection"/></returns>
        public static PersistentDictionaryConfigSection GetSection(string sectionName)
        {
            // Returns null when the section is absent or of another type.
            return ConfigurationManager.GetSection(sectionName) as PersistentDictionaryConfigSection;
        }
    }
}
