using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Configuration;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.Windsor;

namespace Obrotro.DeliveryServices.WING
{
    /// <summary>
    /// A startup module for the Wing framework. Registers the Wing manager, named "wingManager", in the IoC container.
    /// </summary>
    public class WingStartupModule : IStartupModule
    {
        /// <summary>
        /// initialization method for this startup module
        /// </summary>
        public void Initialize()
        {
        }
        /// <summary>
        /// Registers a set of WING components to allow it to participate in the IoC system
        /// </summary>
        public void RegisterComponents()
        {
            // The locator must already be initialised before this module registers components.
            var container = GetWindsorContainer();

            container.Register(new[] 
            { 
                Component
                .For<IStaticWrapperManager>()
                .Named("wingManager")
                .UsingFactoryMethod(() => new WingConfigurationParser().CreateWingManager())
            });
        }

        public void PreRegisterComponents()
        {

        }

        public void PostRegisterComponents()
        {

        }

        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
