/*
 * Registers the delegated explicit authentication service with the Windsor container as a named
 * IWcfServiceControl. The pre- and post-registration hooks do nothing.
 */
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Win32
{
	/// <summary>
	/// Component registration module for the delegated explicit authentication service.
	/// </summary>
	[System.ComponentModel.Localizable(false)]
	public class ExplicitStartupModule : IStartupModule
	{
		public void RegisterComponents()
		{
			// The factory method runs when the container resolves the component, so both settings
			// objects are looked up from the service locator at that point, not at registration.
			GetWindsorContainer().Register(
				Component.For<IWcfServiceControl>()
					.Named("delegatedExplicitAuthenticationService")
					.UsingFactoryMethod(() =>
						new Win32DelegatedExplicitAuthenticator(
							ServiceLocation.GetInstance<AuthenticationSettings>(),
							ServiceLocation.GetInstance<ServiceControlsSettings>())));
		}

		public void PreRegisterComponents()
		{
		}

		public void PostRegisterComponents()
		{
		}

		/// <summary>
		/// Reaches the container through the locator's initializer, which must be set up before
		/// RegisterComponents runs.
		/// </summary>
		private static Castle.Windsor.WindsorContainer GetWindsorContainer()
		{
			return WindsorServiceLocator.WindsorServiceLocatorInitializer.Locator.Container;
		}
	}
}
