/*
 * Connects the subscriptions synchroniser to the host's startup sequence, and only
 * RegisterComponents does any work. It parses the synchroniser settings and looks for the
 * service-control settings whose Name equals the configured ServiceName. It then registers a
 * factory on the shared Windsor container that builds the WCF service control from both.
 */
using System.Linq;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Factories;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    /// <summary>
    /// The driver for the StartupModule that runs within a service host.
    /// </summary>
    public class SubscriptionsSynchroniserStartupModule : IStartupModule
    {
        /// <summary>
        /// Registers the components.
        /// </summary>
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            var synchronisationSettings =
                new SubscriptionsSynchroniserSettingsConfigurationParser()
                    .CreateSubscriptionsSynchroniserSettings();
            var s = ServiceLocation.GetInstance<ServiceControlsSettings>();
            // If several entries share the name, the first one wins. If none matches, nothing is
            // registered.
            var settings = s.FirstOrDefault(scs => scs.Name.Equals(synchronisationSettings.ServiceName));
            if (settings != null)
            {
                // The component name is the settings name with its spaces removed, so "Sync
                // Service" becomes "SyncService". The lambda defers construction until Windsor
                // resolves the component.
                container.Register(
                    Component.For<IWcfServiceControl>().Named(settings.Name.Replace(" ", "")).UsingFactoryMethod(
                        () =>
                            new SubscriptionsSynchronisationService(settings, synchronisationSettings)));
            }
        }

        /// <summary>
        /// Pres the register components.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// Posts the register components.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Returns the container held by the Windsor service locator initializer instead of
        /// creating a new one.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
