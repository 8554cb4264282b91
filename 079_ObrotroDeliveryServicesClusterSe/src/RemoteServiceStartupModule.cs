/*
 * Registers the remote cluster-join WCF service with the Windsor container under its well-known
 * name, building ServiceImpl from the ServiceControlSettings entry of the same name.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.ClusterService.Service
{
	#region RemoteServiceStartupModule

	public class RemoteServiceStartupModule : IStartupModule
	{
		/// <summary>
		/// Well-known name for the this service module
		/// </summary>
		public const string ServiceName = "clusterJoinService";

		/// <summary>
		/// Register components
		/// </summary>
		public void RegisterComponents()
		{
			Logger.TraceVerbose("[RemoteServiceStartupModule::RegisterComponents] Registering WCF services");

			var container = WindsorServiceLocatorInitializer.Locator.Container;

			var serviceControlsSettings = ServiceLocation.GetInstance<ServiceControlsSettings>();

			Logger.TraceVerbose("[RemoteServiceStartupModule::RegisterComponents] {0} services found", serviceControlsSettings.Count);

			// Exact name match; if no entry matches, settings is null and ServiceImpl receives
			// null.
			var settings = serviceControlsSettings.FirstOrDefault(s => s.Name == ServiceName);

			// The factory runs only when Windsor resolves this named IWcfServiceControl, so
			// ServiceImpl is created at that point with the settings captured here.
			container.Register(
				Component.For<IWcfServiceControl>()
					.Named(ServiceName)
					.UsingFactoryMethod((() => new ServiceImpl(settings) )));
		}

		/// <summary>
		/// Pre-register noop
		/// </summary>
		public void PreRegisterComponents() { }

		/// <summary>
		/// Post-register noop
		/// </summary>
		public void PostRegisterComponents() { }
	}

	#endregion
}
