using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Factories
{
    /// <summary>
    /// The configuration replication settings configuration parser.
    /// </summary>
    public class ConfigurationReplicationSettingsConfigurationParser
    {
        #region Constants and Fields

        /// <summary>
        /// The default section path.
        /// </summary>
        private const string DefaultSectionPath = "obrotro.deliveryservices/replicationService";

        /// <summary>
        /// The section path.
        /// </summary>
        private readonly string sectionPath;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationReplicationSettingsConfigurationParser"/> class.
        /// </summary>
        /// <param name="sectionPath">
        /// The section path.
        /// </param>
        public ConfigurationReplicationSettingsConfigurationParser(string sectionPath)
        {
            // A null or empty path falls back to the default, so the parser always has a section
            // path to read.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationReplicationSettingsConfigurationParser"/> class.
        /// </summary>
        public ConfigurationReplicationSettingsConfigurationParser()
            : this(DefaultSectionPath)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The create service settings.
        /// </summary>
        /// <returns>
        /// The <see cref="ConfigurationReplicationSettingsBase"/>.
        /// </returns>
        public ConfigurationReplicationSettingsBase CreateServiceSettings()
        {
            // The "as" cast gives null both when the section is absent and when it has another
            // type, and both take the same empty-settings path.
            var configSection =
                ConfigurationUtil.GetSection(this.sectionPath) as ConfigurationReplicationConfigSection;

            if (configSection == null)
            {
                // Callers get an object with a null Endpoint rather than null itself, so they must
                // check Endpoint before using it.
                return new ConfigurationReplicationSettingsBase();
            }

            var settings = new ConfigurationReplicationSettingsBase();
            // The endpoint is read here, once, so later changes to the section do not reach these
            // settings unless Endpoint returns a shared instance.
            settings.Endpoint = configSection.Endpoint;
            return settings;
        }
        #endregion
    }
}
