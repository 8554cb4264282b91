/*
 * Registers this service's components in the Windsor container that the service locator exposes.
 * PreRegisterComponents registers a factory that parses the directory claim settings.
 * RegisterComponents registers the WCF service control by name, built from those settings and the
 * service control settings. Both use factory methods, so nothing is built until the container
 * resolves the component.
 */
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.MicroKernel.Registration;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server
{
    [System.ComponentModel.Localizable(false)]
    public class DirectoryClaimStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();

            // Resolving this component constructs DelegatedDirectoryClaimFactory, which throws if
            // the service control settings lack an entry named "directoryClaimFactory".
            container.Register(
                Component.For<IWcfServiceControl>().Named("delegatedDirectoryClaimFactoryService").UsingFactoryMethod(
                    () => new DelegatedDirectoryClaimFactory(ServiceLocation.GetInstance<DirectoryClaimFactorySettings>(),
                                                ServiceLocation.GetInstance<ServiceControlsSettings>())));
        }

        public void PreRegisterComponents()
        {
            var container = GetWindsorContainer();
            // Registered in the pre-registration phase, so the settings component exists before
            // the service control's factory method asks the locator for it.
            container.Register(
                Component.For<DirectoryClaimFactorySettings>().Named("directoryClaimFactorySettings").UsingFactoryMethod(
                    () => new DirectoryClaimFactorySettingsParser().CreateDirectoryClaimFactorySettings())
                );
        }

        /// <summary>
        /// Nothing needs to be done after registration.
        /// </summary>
        public void PostRegisterComponents()
        {
        }


        private static Castle.Windsor.WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
