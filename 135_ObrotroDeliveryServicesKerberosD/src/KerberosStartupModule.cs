/*
 * Wires the delegated Kerberos authentication service into the shared Castle Windsor container.
 * PreRegisterComponents registers a factory that parses KerberosSettings. RegisterComponents
 * registers a named IWcfServiceControl whose factory builds DelegatedKerberosAuthenticator from
 * the authentication, Kerberos and service control settings resolved through ServiceLocation.
 */
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Authentication.Kerberos.Configuration;
using Obrotro.DeliveryServices.Kerberos.Delegated.Server;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server
{
    /// <summary>
    /// Component registration module for delegation service.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class KerberosStartupModule : IStartupModule
    {
        /// <summary>
        /// Registers this modules components with the WindsorContainer
        /// </summary>
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            // The factory runs when the container resolves this component, not at registration.
            // The constructor throws ArgumentOutOfRangeException if the service control settings
            // hold no entry named kerberosAuthentication.
            container.Register(
                Component.For<IWcfServiceControl>()
                    .Named("delegatedKerberosAuthenticationService")
                    .UsingFactoryMethod(() => 
                            new DelegatedKerberosAuthenticator(
                                    ServiceLocation.GetInstance<AuthenticationSettings>(), 
                                    ServiceLocation.GetInstance<KerberosSettings>(), 
                                    ServiceLocation.GetInstance<ServiceControlsSettings>()))
                    );
        }

        /// <summary>
        /// Pre registration operations
        /// </summary>
        public void PreRegisterComponents()
        {
            var container = GetWindsorContainer();
            // Parsing is deferred until KerberosSettings is first resolved.
            container.Register(
                Component.For<KerberosSettings>().Named("kerberosSettings")
                    .UsingFactoryMethod(() => new KerberosSettingsParser().CreateKerberosSettings()));
        }

        /// <summary>
        /// Post registration operations
        /// </summary>
        public void PostRegisterComponents() {}

        private static Castle.Windsor.WindsorContainer GetWindsorContainer()
        {
            // Both registration steps use this one container held by the static locator
            // initializer, so the locator must be initialized before either step runs.
            return WindsorServiceLocator.WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
