using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces
{
	/// <summary>
	/// The interface defining the configuration for the ConfigurationReplication client.
	/// </summary>
	public interface IConfigurationReplicationClientSettings
	{
		/// <summary>
		/// The ConfigurationReplication client endpoint
		/// </summary>
		IClientEndpoint Endpoint
		{
			// Read-only here, so consumers cannot change the endpoint through this interface.
			get;
		}
	}
}
