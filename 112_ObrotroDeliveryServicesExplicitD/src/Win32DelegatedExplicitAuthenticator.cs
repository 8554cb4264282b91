using System.Collections.Generic;
using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;

namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Win32
{
	/// <summary>
	/// The delegated explicit authentication service that the service host runs: the WCF service
	/// control of the "explicitAuthentication" settings, authenticating with Windows logons.
	/// </summary>
	[ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	public class Win32DelegatedExplicitAuthenticator : DelegatedExplicitAutenticatorBase<Win32ExplicitAuthenticator>
	{
		/// <summary>
		/// The "Name" of the Service Control as defined in the service host configuration.
		/// </summary>
		public const string ServiceSettingsName = "explicitAuthentication";

		public Win32DelegatedExplicitAuthenticator(AuthenticationSettings authenticationSettings, IEnumerable<ServiceControlSettings> serviceControlsSettings)
			: base(authenticationSettings, serviceControlsSettings, ServiceSettingsName)
		{
		}
	}
}
