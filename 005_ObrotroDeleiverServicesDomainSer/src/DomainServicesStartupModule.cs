/*
 * Before general component registration, this module registers AuthenticationSettings in the
 * Windsor container held by the shared service locator, so the settings can be resolved by name;
 * the other two startup hooks do nothing.
 */
namespace Obrotro.DeleiverServices.DomainServices.StartupModule
{
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

    using Castle.Windsor;
    using Castle.MicroKernel.Registration;

    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    using Localizable = System.ComponentModel.LocalizableAttribute;


    [Localizable(false)]
    public class DomainServicesStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
        }

        public void PreRegisterComponents()
        {
            WindsorContainer windsorContainer = GetWindsorContainer();

            // Windsor calls the factory when the component is resolved, not at this point, so
            // configuration parsing errors appear at first resolution.
            windsorContainer.Register(new IRegistration[]
			{
				Component.For<AuthenticationSettings>().Named("authenticationSettings")
					.UsingFactoryMethod<AuthenticationSettings>(() =>
						new AuthenticationSettingsConfigurationParser()
							.CreateAuthenticationSettings(), false)
			});

        }


        public void PostRegisterComponents()
        {

        }

        /// <summary>
        /// Uses the locator's container, so components registered here resolve through that same
        /// locator.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
