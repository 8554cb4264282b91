using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.Windsor;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    /// <summary>
    /// Startup module for the Pna Authentication component
    /// </summary>
    public class PnaAuthenticationStartupModule : IStartupModule
    {
        /// <summary>
        /// Initialize module
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Register Pna authentication components with the IoC container.
        /// </summary>
        public void RegisterComponents()
        {
            // The service locator must already be initialized when this runs, since the container
            // is taken from it.
            IWindsorContainer container = GetWindsorContainer();
            // The factory runs on first resolve, not at registration. A missing or invalid section
            // therefore shows up as an exception from the first PnaAuthenticationLogic
            // constructor. Under Windsor's default singleton lifestyle, the parsed section is
            // reused after that.
            container.Register(
                // Register Authentication Configuration
                Component
                    .For<PnaAuthenticationSection>()
                    .Named("pnaAuthenticationConfigurationProvider")
                    .UsingFactoryMethod(
                        () =>
                        new PnaAuthenticationConfigurationParser().CreateConfiguration()));
        }

        /// <summary>
        /// Pre registration of Pna authentication components
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// Post registration hook for Pna authentication
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Gets WindsorContainer registered in locator
        /// </summary>
        /// <returns>WindsorContainer registered in locator</returns>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
