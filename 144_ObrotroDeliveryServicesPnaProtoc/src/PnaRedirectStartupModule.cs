/*
 * Startup module that registers PnaRedirectSection in the Windsor container under a factory that
 * runs PnaConfigurationParser with its default section name. The other startup hooks do nothing.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Redirect
{
    using Castle.MicroKernel.Registration;

    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    public class PnaRedirectStartupModule : IStartupModule
    {
        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            var windsorContainer = GetWindsorContainer();
            // The factory defers parsing until PnaRedirectSection is resolved, so a missing or
            // invalid section throws at resolution, not at registration.
            windsorContainer.Register(Component.For<PnaRedirectSection>().Named("pnaRedirectConfigurationParser").UsingFactoryMethod<PnaRedirectSection>(
                () =>
                    {
                        return new PnaConfigurationParser().Create();
                    }));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// The locator's container has to exist before RegisterComponents runs, or the Register
        /// call fails.
        /// </summary>
        private static Castle.Windsor.WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
