/*
 * Registers DiscoveryConfiguration in the Windsor container under the name discoveryConfiguration.
 * It uses a factory method that runs DiscoveryConfigurationParser. Windsor calls that factory when
 * the component is built, so the configuration is read on resolution rather than during
 * RegisterComponents.
 */
namespace Obrotro.DeliveryServices.StoreServiceRecord.Web
{
    using Castle.MicroKernel.Registration;
    using Castle.Windsor;

    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    public class DiscoveryStartupModule : IStartupModule
    {
        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            container.Register(
                Component.For<DiscoveryConfiguration>()
                    .Named("discoveryConfiguration")
                    .UsingFactoryMethod(CreateDiscoveryConfiguration));    
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Requires the Windsor service locator to be initialized before registration runs.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }

        private static DiscoveryConfiguration CreateDiscoveryConfiguration()
        {
            var discoveryConfigurationParser = new DiscoveryConfigurationParser();
            return discoveryConfigurationParser.Create();
        }
    }
}
