/*
 * Registers this module's components in the Windsor container behind the service locator.
 * Initialize and the pre- and post-registration hooks do nothing. RegisterComponents adds
 * UserSidTokenUserStringProvider as ITokenUserStringProvider. It also registers a
 * PnaResourcesSection built by PnaResourcesConfigurationParser through a factory method, which
 * PnaConfigController later resolves.
 */
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;
using Castle.Windsor;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.WindsorServiceLocator;
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    public class PnaResourcesStartupModule : IStartupModule
    {
        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            var container = GetWindsorContainer();

            container.Register(Component.For<ITokenUserStringProvider>()
                .Named("tokenUserStringProvider")
                .ImplementedBy<UserSidTokenUserStringProvider>());

            // The parser runs when the container first builds the section, not during
            // registration, so configuration errors surface on first resolve.
            container.Register(Component.For<PnaResourcesSection>()
                                            .Named("pnaResourcesConfigurationProvider")
                                            .UsingFactoryMethod(
                                                () => new PnaResourcesConfigurationParser().CreateConfiguration(),
                                                                false));
        }

        public void PreRegisterComponents()
        {

        }

        public void PostRegisterComponents()
        {

        }

        private static WindsorContainer GetWindsorContainer()
        {
            // Uses the container of the shared WindsorServiceLocatorInitializer, which must be set
            // up before RegisterComponents runs.
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
