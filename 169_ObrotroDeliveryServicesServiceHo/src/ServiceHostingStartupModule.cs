/*
 * Startup module for the hosting itself. In the pre-registration phase it registers two components
 * in the Windsor container behind the service locator. One is an ILogger named logger and the
 * other is ServiceControlsSettings named serviceControlSettings, each built by its configuration
 * parser. The registration and post-registration phases do nothing.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    public class ServiceHostingStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
        }

        public void PreRegisterComponents()
        {
            var container = GetWindsorContainer();
            // UsingFactoryMethod defers parsing until first resolution. Under Windsor's default
            // singleton lifestyle, that makes each configuration parse run once.
            container.Register(Component
                                    .For<ILogger>()
                                    .Named("logger")
                                    .UsingFactoryMethod(() => new LoggerConfigurationParser().CreateLogger()));

            container.Register(Component
                .For<ServiceControlsSettings>()
                .Named("serviceControlSettings")
                .UsingFactoryMethod(() =>
                    new ServiceControlsSettingsConfigurationParser().CreateServiceControlsSettings()));
        }

        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            // Depends on WindsorServiceLocatorInitializer.Initialize, which OnStart calls before
            // CallStartUpModules.
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
