using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions
{
	/// <summary>
	/// Base implementation of the <see cref="IConfigurationReplicationClientSettings"/> interface
	/// </summary>
	public class ConfigurationReplicationClientSettingsBase : IConfigurationReplicationClientSettings
	{

		#region IConfigurationReplicationClientSettings Members

		/// <summary>
		/// The ConfigurationReplication client endpoint
		/// </summary>
		public IClientEndpoint Endpoint
		{
			// The setter is public, so this type can be filled by the parser and the configuration
			// section, while the interface exposes only a getter. Endpoint stays null when no
			// section was found.
			get;
			set;
		}
		#endregion
	}
}
