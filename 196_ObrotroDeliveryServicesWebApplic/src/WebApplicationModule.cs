/*
 * Registers the web application's services as named components in the Windsor container behind the
 * service locator, so later code can resolve them through ServiceLocation. Only RegisterComponents
 * does any work; Initialize, PreRegisterComponents and PostRegisterComponents are empty. Most
 * components are built by factory lambdas that parse configuration sections. Several of those
 * lambdas resolve other components through ServiceLocation.GetInstance, which chains settings,
 * stores and factories together. Windsor runs these lambdas when a component is first resolved,
 * not when it is registered, so each dependency only has to be in the container by that time.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Factories;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Interfaces;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.Localisation;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.Factories;
using Obrotro.DeliveryServices.Mvc.Controllers.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.WebApplication
{
	/// <summary>
	/// Startup module that registers dependencies contained in the WebApplication code library.
	/// </summary>
	public class WebApplicationModule : IStartupModule
    {
        #region IStartupModule implementation

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Registers the dependencies contained in the WebApplication library.
        /// </summary>
        public void RegisterComponents()
        {
            // The container is read from the static locator, so the locator must be initialized
            // before this method is called.
            WindsorContainer container = WebApplicationModule.GetWindsorContainer();

            // Configuration is parsed inside the lambda, so an error in the localisation section
            // surfaces when the provider is first resolved rather than during registration.
            container.Register(Component.For<ILocalisedResourceProvider>()
                .Named("localisationProvider")
                .UsingFactoryMethod(() => new LocalisationConfigurationParser().CreateLocalisedResourceProvider())
            );

            // The localiser factory resolves the resource provider registered above through the
            // service locator, so it depends on that component being resolvable from this same
            // container.
            container.Register(Component.For<ILocaliserFactory>()
                .Named("localiserFactory")
                .UsingFactoryMethod<DefaultLocaliserFactory>(() => new DefaultLocaliserFactory(ServiceLocation.GetInstance<ILocalisedResourceProvider>()))
            );

            // The logger settings are read from configuration whenever Windsor calls this factory;
            // with Windsor's default singleton lifestyle, that happens once per container.
            container.Register(Component.For<ILogger>()
                .Named("logger")
                .UsingFactoryMethod(() => new LoggerConfigurationParser().CreateLogger())
            );

            // Unlike the factory-built entries, this registration lets Windsor construct the
            // concrete type itself through its constructor. The claims principal factory and
            // certificate store registrations below work the same way.
            container.Register(Component.For<ITempDataProviderFactory>()
                .Named("dummyTempDataProviderFactory")
                .ImplementedBy<DummyTempDataProviderFactory>()
            );
            
            // The authentication settings parser runs lazily like the other factory methods, so
            // configuration errors surface on first resolution.
            container.Register(Component.For<AuthenticationSettings>()
                .Named("authenticationSettings")
                .UsingFactoryMethod(() => new AuthenticationSettingsConfigurationParser().CreateAuthenticationSettings())
            );
            
            container.Register(Component.For<IClaimsPrincipalFactory>()
                .Named("claimsPrincipalFactory")
                .ImplementedBy<ClaimsPrincipalFactoryBase>()
            );
            
            // These cryptographic settings are also consumed by the certificate manager registered
            // below.
            container.Register(Component.For<ICryptographicSettings>()
                .Named("cryptographicSettings")
                .UsingFactoryMethod(() => new CryptographicSettingsConfigurationParser().CreateCryptographicSettings())
            );
            
            container.Register(Component.For<ICertificateStore>()
                .Named("dsCertificateStore")
                .ImplementedBy<CertificateStoreBase>()
            );
            
            // The certificate manager needs both the certificate store and the cryptographic
            // settings. Resolving it fails if either of them cannot be built.
            container.Register(Component.For<ICertificateManager>()
                .Named("certificateManager")
                .UsingFactoryMethod(() => new CertificateManagerConfigurationParser(ServiceLocation.GetInstance<ICertificateStore>(), ServiceLocation.GetInstance<ICryptographicSettings>()).CreateCertificateManager())
            );
            
            // These settings are one of the three inputs to the SAML 1.1 token manager factory
            // registered next.
            container.Register(Component.For<ITokenManagerSettings>()
                .Named("tokenManagerSettings")
                .UsingFactoryMethod(() => new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings())
            );
            
            // The token manager is built by the SAML 1.1 factory from the token settings, the
            // claims principal factory and the certificate manager. Each of these must be
            // resolvable when the token manager is first created.
            container.Register(Component.For<ITokenManager>()
                .Named("tokenManager")
                .UsingFactoryMethod(() => new Saml11TokenManagerFactory(ServiceLocation.GetInstance<ITokenManagerSettings>(), ServiceLocation.GetInstance<IClaimsPrincipalFactory>(), ServiceLocation.GetInstance<ICertificateManager>()).CreateTokenManager())
            );

            // These client settings are parsed from configuration and then handed to the
            // credential wallet proxy registered below.
            container.Register(Component.For<ICredentialWalletClientSettings>()
                .Named("credentialWalletClientSettings")
                .UsingFactoryMethod(() => new CredentialWalletClientSettingsConfigParser().CreateCredentialWalletClientSettings())
            );

            // The proxy wrapper takes its settings from the component registered just above,
            // resolved through the service locator.
            container.Register(Component.For<ICredentialWalletService>()
                .Named("credentialWalletClient")
                .UsingFactoryMethod(() => new CredentialWalletServiceProxyWrapper(ServiceLocation.GetInstance<ICredentialWalletClientSettings>()))
            );

            // Each component here carries a distinct name, because Windsor rejects a second
            // registration that uses a name already in the container.
            container.Register(Component.For<RoutingConfiguration>()
                .Named("routingConfiguration")
                .UsingFactoryMethod(() => new RoutingSectionParser().CreateRoutingConfiguration())
            );
        }

        /// <summary>
        /// Pre-registers the components.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// Post-registers the components.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        #endregion IStartupModule implementation
    
        /// <summary>
        /// Gets the windsor container.
        /// </summary>
        /// <returns>The container behind the service locator.</returns>
        private static WindsorContainer GetWindsorContainer()
        {
            // Returns the concrete Windsor container, so components can be registered directly
            // with Castle's fluent API rather than through the locator abstraction.
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    
	}
}
