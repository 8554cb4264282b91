/*
 * Registers the delegated explicit-authentication components with the Windsor container held by
 * the service locator. PreRegisterComponents adds the two settings components, each built by a
 * parser. RegisterComponents adds the authenticator and the factory, whose factory methods look
 * those settings up by name through ServiceLocation, and it also adds a token-destroy action. The
 * string fields are the component names that tie registrations to lookups, so a name changed in
 * only one place breaks resolution.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Client;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Component = Castle.MicroKernel.Registration.Component;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.DefaultStartupModule
{
    public class StartupModule : IStartupModule
    {
        /// <summary>
        /// Each name is passed to both Named and the matching GetInstance call, so the two must
        /// stay identical.
        /// </summary>
        [Localizable(false)]
        public static readonly string DefaultDelegatedExplicitAuthenticationClientSettings = "defaultDelegatedExplicitAuthenticationClientSettings";

        [Localizable(false)]
        public static readonly string DefaultDelegatedAuthenticator = "defaultDelegatedAuthenticator";

        [Localizable(false)]
        public static readonly string DefaultDelegatedExplicitFactory = "delegatedExplicitFactory";

        [Localizable(false)]
        public static readonly string DefaultExplicitSettings = "defaultExplicitSettings";

        [Localizable(false)]
        public static readonly string DefaultPasswordDeleteTokenAction = "passwordDeleteTokenAction";

        #region IStartupModule Members

        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            var windsorContainer = GetWindsorContainer();

            // The settings lookup sits inside the lambda, so it runs when the authenticator is
            // resolved, not here; the settings component must be registered by then.
            windsorContainer.Register(Component.For<IExplicitAuthenticator>().Named(DefaultDelegatedAuthenticator)
                .UsingFactoryMethod<DelegatedExplicitAuthenticator>(() => new DelegatedExplicitAuthenticator(ServiceLocation.GetInstance<DelegatedExplicitAuthenticationClientSettings>(DefaultDelegatedExplicitAuthenticationClientSettings)))
                );

            // ExplicitSettings is fetched by its registered name. AuthenticationSettings uses
            // GetInstanceOrDefault with no name.
            windsorContainer.Register(Component.For<ExplicitFactory>().Named(DefaultDelegatedExplicitFactory)
                .UsingFactoryMethod<ExplicitFactory>(() => new ExplicitFactory(ServiceLocation.GetInstance<ExplicitSettings>(DefaultExplicitSettings), ServiceLocation.GetInstanceOrDefault<AuthenticationSettings>()))
                );

            // Windsor builds PasswordDestroyTokenAction itself, with no factory method.
            windsorContainer.Register(Component.For<IDestroyTokenAction>().Named(DefaultPasswordDeleteTokenAction).ImplementedBy<PasswordDestroyTokenAction>());

        }

        public void PreRegisterComponents()
        {

            var windsorContainer = GetWindsorContainer();


            // The parser runs inside the factory lambda, so settings are read when the component
            // is resolved, not at registration.
            windsorContainer.Register(Component.For<ExplicitSettings>().Named(DefaultExplicitSettings)
               .UsingFactoryMethod<ExplicitSettings>(() => new ExplicitSettingsParser().CreateExplicitSettings()));

            windsorContainer.Register(Component.For<DelegatedExplicitAuthenticationClientSettings>().Named(DefaultDelegatedExplicitAuthenticationClientSettings)
                .UsingFactoryMethod<DelegatedExplicitAuthenticationClientSettings>
                (() => new DelegatedExplicitAuthenticationClientSettingsParser().CreateDelegatedAuthenticationClientSettings()));
        }

        public void PostRegisterComponents()
        {

        }

        #endregion

        /// <summary>
        /// Works only after WindsorServiceLocatorInitializer has set up Locator; every register
        /// method depends on it.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
