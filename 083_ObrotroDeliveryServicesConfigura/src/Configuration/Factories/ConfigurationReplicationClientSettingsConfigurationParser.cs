using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Factories
{
    /// <summary>
    /// Provides the default section path and creates an instance
    /// of the <see cref="ConfigurationReplicationClientSettingsBase"/> class.
    /// </summary>
    public class ConfigurationReplicationClientSettingsConfigurationParser
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationReplicationClientSettingsConfigurationParser"/> class.
        /// </summary>
        /// <param name="sectionPath">Configuration section path.</param>
        public ConfigurationReplicationClientSettingsConfigurationParser(string sectionPath)
        {
            // A null or empty path falls back to the default, so both constructors end up with a
            // usable path.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationReplicationClientSettingsConfigurationParser"/> class.
        /// </summary>
        public ConfigurationReplicationClientSettingsConfigurationParser()
            :this(DefaultSectionPath)
        {
             
        }

        /// <summary>
        /// Creates the configuration replication client settings from configuration.
        /// </summary>
        /// <returns>configuration replication client settings.</returns>
        public ConfigurationReplicationClientSettingsBase CreateConfigurationReplicationClientSettings()
        {
            // The "as" cast turns a missing section, or a section of a different type, into null
            // rather than an exception.
            ConfigurationReplicationClientSettingsConfigurationSection configurationSection = ConfigurationUtil.GetSection(this.sectionPath) as ConfigurationReplicationClientSettingsConfigurationSection;

            if (configurationSection == null)
            {
                // Returning empty settings instead of throwing means callers must check Endpoint
                // for null.
                return new ConfigurationReplicationClientSettingsBase();
            }

            // A new settings object is built on each call. The section's cached
            // ConfigurationReplicationClientSettings is not used.
            return new ConfigurationReplicationClientSettingsBase
                       {
                           Endpoint = configurationSection.ClientEndpoint.ClientEndpoint
                       };
        }



        /// <summary>
        /// Element path within the application configuration, with the section group and section
        /// name separated by a slash.
        /// </summary>
        private const string DefaultSectionPath = "obrotro.deliveryservices/replicationServiceClient";

        private readonly string sectionPath;

    }
}
