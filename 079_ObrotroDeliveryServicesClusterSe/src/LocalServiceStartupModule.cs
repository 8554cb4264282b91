/*
 * Registers the local cluster-join WCF service with the Windsor container. It looks up the
 * ServiceControlSettings entry with the well-known name and registers a factory that builds
 * ServiceLocalImpl from that entry.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;

namespace Obrotro.DeliveryServices.ClusterService.Service
{
	#region LocalHostingServiceStartupModule

	public class LocalServiceStartupModule : IStartupModule
	{
		/// <summary>
		/// Well-known name for the this service module
		/// </summary>
		public const string ServiceName = "clusterJoinServiceLocal";

		/// <summary>
		/// Register components
		/// </summary>
		public void RegisterComponents()
		{
			Logger.TraceVerbose("[LocalHostingServiceStartupModule::RegisterComponents] Registering WCF services");

			var container = WindsorServiceLocatorInitializer.Locator.Container;

			var serviceControlsSettings = ServiceLocation.GetInstance<ServiceControlsSettings>();

			Logger.TraceVerbose("[LocalHostingServiceStartupModule::RegisterComponents] {0} services found", serviceControlsSettings.Count);
			
			// Names must match exactly; if no entry is named clusterJoinServiceLocal, settings is
			// null and is passed as is to the ServiceLocalImpl constructor, which reads
			// settings.Endpoint.
			var settings = serviceControlsSettings.FirstOrDefault(s => s.Name == ServiceName);
		
			// The lambda runs when Windsor resolves the component, not here, so building
			// ServiceLocalImpl, and the IoC setup inside its constructor, waits until then, using
			// the captured settings.
			container.Register(
				Component.For<IWcfServiceControl>()
					.Named(ServiceName)
					.UsingFactoryMethod((() => new ServiceLocalImpl(settings))));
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
