using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Abstractions
{
    /// <summary>
    /// The configuration replication settings base.
    /// </summary>
    public class ConfigurationReplicationSettingsBase : IConfigurationReplicationSettings
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the endpoint.
        /// </summary>
        public IEndpoint Endpoint { get; set; }
        #endregion
    }
}
