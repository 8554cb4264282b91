using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Interfaces
{
    /// <summary>
    /// The ConfigurationReplicationSettings interface.
    /// </summary>
    public interface IConfigurationReplicationSettings
    {
        #region Public Properties

        /// <summary>
        /// Gets the endpoint.
        /// </summary>
        IEndpoint Endpoint { get; }
        #endregion
    }
}
