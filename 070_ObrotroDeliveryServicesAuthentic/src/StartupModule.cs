/*
 * Registers the authentication services' components in the Windsor container behind the service
 * locator, then checks that an authentication protocol is usable. Every registration uses a
 * factory method, so settings are parsed and objects built when the container resolves each
 * component, not when it is registered. PreRegisterComponents adds the directory claim factory
 * settings, which the delegated directory claim factory in RegisterComponents later resolves
 * through ServiceLocation. PostRegisterComponents resolves the protocol choices manager and logs
 * when no protocol is enabled.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.DefaultStartupModule
{
    using System.ComponentModel;

    using Castle.MicroKernel.Registration;
    using Castle.Windsor;
    using Component = Castle.MicroKernel.Registration.Component;

    using Obrotro.DeliveryServices.Authentication.Kerberos;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
    using Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices;
    using Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices.Settings;
    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices;
    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Helpers;
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Client;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    /// <summary>
    /// Marks the component names below as literal keys that need no localization.
    /// </summary>
    [Localizable(false)]
    public class StartupModule : IStartupModule
    {
        /// <summary>
        /// Called to initialize the module.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Registers the components used by the DeliveryServices.Authentication.Services assembly.
        /// </summary>
        public void RegisterComponents()
        {
            // The same container is fetched in each phase, so components registered in earlier
            // phases are available here.
            var windsorContainer = GetWindsorContainer();

            // The lambda runs only when the manager is first resolved, so IClaimsPrincipalFactory
            // and ITokenManager must be resolvable at that point, not when this line runs.
            windsorContainer.Register(
                Component.For<ITokenValidationManager>()
                    .Named("tokenValidationManager")
                    .UsingFactoryMethod(() => new TokenValidationManagerFactoryBase(
                        new TokenValidationManagerSettingsParser().CreateTokenValidationManagerSettings(), 
                        ServiceLocation.GetInstance<IClaimsPrincipalFactory>(),
                        ServiceLocation.GetInstance<ITokenManager>()).CreateTokenValidationManager()));

            // Follows the token validation pattern and also uses ITokenManager, which is resolved
            // through ServiceLocation when this manager is built.
            windsorContainer.Register(
                Component.For<IProtocolChoicesManager>()
                    .Named("protocolChoicesManager")
                    .UsingFactoryMethod(() => new ProtocolChoicesManagerFactoryBase(
                        new ProtocolChoicesSettingsParser().CreateProtocolChoicesSettings(), 
                        ServiceLocation.GetInstance<ITokenManager>()).CreateProtocolChoicesManager()));

            // Settings are parsed inside the factory, so a configuration error shows up on first
            // resolution rather than during registration.
            windsorContainer.Register(
                Component.For<ITokenServicesManager>()
                    .Named("tokenServicesManager")
                    .UsingFactoryMethod(() => new TokenServicesManagerFactoryBase(
                        new TokenServicesSettingsParser().CreateTokenServicesSettings(), 
                        ServiceLocation.GetInstance<ITokenManager>()).CreateTokenServicesManager()));

            // Depends on the DelegatedDirectoryClaimFactorySettings registered in
            // PreRegisterComponents; resolving this factory without that registration would fail.
            windsorContainer.Register(
                Component.For<IDirectoryClaimFactory>()
                    .Named("delegatedDirectoryClaimFactory")
                    .UsingFactoryMethod(
                        () => new DelegatedDirectoryClaimFactory(ServiceLocation.GetInstance<DelegatedDirectoryClaimFactorySettings>())));

            // Unlike the directory claim factory, the Kerberos client settings are parsed inline
            // and are not registered as a separate component.
            windsorContainer.Register(
                Component.For<IKerberosAuthenticator>()
                .Named("delegatedKerberosAuthenticator")
                .UsingFactoryMethod(() => new DelegatedKerberosAuthenticator(new DelegatedKerberosAuthenticationClientSettingsParser().CreateDelegatedAuthenticationClientSettings())));
        }

        /// <summary>
        /// Registers the directory claim factory settings under their own name so the delegated
        /// directory claim factory can resolve them by type.
        /// </summary>
        public void PreRegisterComponents()
        {
            var windsorContainer = GetWindsorContainer();

            windsorContainer.Register(
                Component.For<DelegatedDirectoryClaimFactorySettings>()
                    .Named("delegatedDirectoryClaimFactorySettings")
                    .UsingFactoryMethod(() => new DelegatedDirectoryClaimFactorySettingsParser().CreateClientSettings()));
        }

        public void PostRegisterComponents()
        {
            // GetInstanceOrDefault returns null instead of throwing when the manager is not
            // registered; resolving it here runs its factory and parses the protocol choices
            // settings.
            var protocolChoicesManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            // A missing manager and a manager with no enabled protocols are treated alike: a
            // warning is logged and startup is not stopped.
            if (protocolChoicesManager == null || protocolChoicesManager.AnyProtocolsEnabled() == false)
            {
                AuthCoreLogger.NoDeployedAndEnabledAuthenticationMethods();
            }
        }

        /// <summary>
        /// All three registration phases reach the container through the Windsor service locator.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
