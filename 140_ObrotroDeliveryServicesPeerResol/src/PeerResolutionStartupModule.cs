/*
 * Registers the peer resolution components in the Windsor container in three phases run by the
 * hosting API. PreRegisterComponents adds the resolver settings, RegisterComponents adds the
 * replication endpoint factory, the replicated registration store, the WCF service control and the
 * replication controller, and PostRegisterComponents resolves the controller and starts it. Most
 * components are built by factory delegates, so their construction waits until they are first
 * resolved. The store's delegate looks up IPeerResolverSettings when it runs, so the settings must
 * be registered by then. The service control is the exception: its control settings are looked up
 * while RegisterComponents itself runs.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.PeerResolutionService.WCF;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Factories;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client.Interfaces;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

using Castle.Windsor;

namespace Obrotro.DeliveryServices.PeerResolutionService
{
    public class PeerResolutionStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();

            // Registered by type rather than by factory, so Windsor builds the endpoint factory
            // through its public parameterless constructor.
            container.Register(
               Component.For<IReplicationEndpointFactory>()
                   .Named(NamedServices.ReplicationClientProxyFactoryName)
                   .ImplementedBy(typeof(RegistrationReplicationEndpointFactory)));

            // The store's settings are looked up only when the delegate runs.
            // IPeerResolverSettings from PreRegisterComponents is therefore already in place.
            container.Register(
                Component.For<IRegistrationStore>()
                    .Named(NamedServices.RegistrationStoreName)
                    .UsingFactoryMethod(CreateReplicatedRegistrationStore()));

            // CreatePeerResolverService() is called right here, during registration. Its
            // ServiceControlsSettings lookup happens now, not when the service control is
            // resolved.
            container.Register(
                Component.For<IWcfServiceControl>()
                    .Named(NamedServices.Pnrs)
                    .UsingFactoryMethod(CreatePeerResolverService()));

            // Unlike the other registrations, this name is a literal string rather than a
            // NamedServices constant.
            container.Register(
                Component.For<RegistrationReplicationController>()
                    .Named("Replication controller")
                    .UsingFactoryMethod(CreateRegistrationReplication()));
        }

        /// <summary>
        /// Returns a delegate for Windsor to call on resolution; no controller exists until then.
        /// </summary>
        private static Func<RegistrationReplicationController> CreateRegistrationReplication()
        {
            return () => new RegistrationReplicationController();
        }

        public void PreRegisterComponents()
        {
            //
            // Register the peer resolver settings before we register PRS components
            // so they will be available 
            //

            var container = GetWindsorContainer();
            // Must be registered before RegisterComponents runs, because the store's factory reads
            // these settings.
            container.Register(
                Component.For<IPeerResolverSettings>()
                    .Named(NamedServices.PeerResolverSettingsName)
                    .UsingFactoryMethod(CreatePeerResolverSettings()));
        }

        public void PostRegisterComponents()
        {
            // Depends on RegisterComponents having registered the controller. Resolving it here
            // triggers CreateRegistrationReplication's delegate, and StartService then begins
            // replication.
            var registrationReplicationController = ServiceLocation.GetInstance<RegistrationReplicationController>();
            registrationReplicationController.StartService();
        }

        //
        // The next component to create is the peer resolver settings
        //
        private static Func<IPeerResolverSettings> CreatePeerResolverSettings()
        {
            // The configuration is parsed only when Windsor invokes the delegate. Under Windsor's
            // default singleton lifestyle, that happens at the first resolve.
            return () => new PeerResolverSettingsConfigurationParser().CreatePeerResolverSettings();
        }

        private static Func<IRegistrationStore> CreateReplicatedRegistrationStore()
        {
            return () => new ReplicatedRegistrationStore(ServiceLocation.GetInstance<IPeerResolverSettings>());
        }

        private static Func<PeerResolverService> CreatePeerResolverService()
        {
            // Resolved eagerly and captured by the lambda below. Every PeerResolverService the
            // delegate builds sees this same settings object, or null.
            var serviceControlsSettings = ServiceLocation.GetInstance<ServiceControlsSettings>();
            // The first entry named "pnrs" is chosen. If no entry matches, or there are no
            // settings at all, PeerResolverService receives null.
            return () => new PeerResolverService(serviceControlsSettings != null
                ? serviceControlsSettings.FirstOrDefault(PnrsServiceControlSettings())
                : null);
        }

        private static Func<ServiceControlSettings, bool> PnrsServiceControlSettings()
        {
            // Comparison ignores case, so names such as "PNRS" or "Pnrs" also match. An entry
            // whose Name is null makes Equals throw NullReferenceException.
            return serviceControlSettings => serviceControlSettings.Name.Equals("pnrs",
                StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The static locator's container must already be initialized before any of the three
        /// phases runs.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
