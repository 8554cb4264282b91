using System.Configuration;

using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Configuration
{
    /// <summary>
    /// The configuration replication config section.
    /// </summary>
    public class ConfigurationReplicationConfigSection : ConfigurationSection, IConfigurationReplicationSettings
    {
        #region Constants and Fields

        /// <summary>
        /// The default section name.
        /// </summary>
        private const string DefaultSectionName = "obrotro.deliveryservices/replicationService";

        /// <summary>
        /// The endpoint config property name.
        /// </summary>
        private const string EndpointPropertyName = "endpoint";
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the endpoint settings.
        /// </summary>
        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual EndpointElement EndpointSettings
        {
            get
            {
                // The cast assumes the configuration system stored an EndpointElement under this
                // name, which the ConfigurationProperty attribute declares.
                return (EndpointElement)this[EndpointPropertyName];
            }

            set
            {
                this[EndpointPropertyName] = value;
            }
        }

        /// <summary>
        /// The is read only.
        /// </summary>
        public override bool IsReadOnly()
        {
            // Returning false lets the setter and other writes succeed even on a section loaded
            // from the configuration file, which the base class would otherwise reject as
            // read-only.
            return false;
        }

        /// <summary>
        /// The get section.
        /// </summary>
        /// <returns>
        /// The <see cref="ConfigurationReplicationConfigSection"/>.
        /// </returns>
        public static ConfigurationReplicationConfigSection GetSection()
        {
            // Yields null when the section is missing or is registered with a different type, so
            // callers must check the result.
            return ConfigurationUtil.GetSection(DefaultSectionName) as ConfigurationReplicationConfigSection;
        }

        /// <summary>
        /// The get section.
        /// </summary>
        /// <param name="configuration">
        /// The configuration.
        /// </param>
        /// <returns>
        /// The <see cref="ConfigurationReplicationConfigSection"/>.
        /// </returns>
        public static ConfigurationReplicationConfigSection GetSection(System.Configuration.Configuration configuration)
        {
            // The section is read from the given configuration.
            return configuration.GetSection(DefaultSectionName) as ConfigurationReplicationConfigSection;
        }
        #endregion

        /// <summary>
        /// Gets the endpoint.
        /// </summary>
        public IEndpoint Endpoint
        {
            get
            {
                // Throws a NullReferenceException if EndpointSettings is null.
                return this.EndpointSettings.Endpoint;
            }
        }
    }
}
