/*
 * Registers two kinds of component with the Windsor container behind the service locator: a named
 * random id generator, and one WCF service control for each configured service whose name matches
 * a subscription store's dictionary settings. Each control is built lazily by a factory method.
 * That method creates a SubscriptionStoreServiceService from the store name, that store's
 * dictionary settings and the service's control settings.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Factories;
using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Model;
using Obrotro.DeliveryServices.WindsorServiceLocator;


namespace Obrotro.DeliveryServices.SubscriptionsStore
{
    public class SubscriptionStoresStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            container.Register(Component.For<IIdGenerator>()
                .Named(@"subscriptionsIdGenerator")
                .ImplementedBy<CryptoServiceProviderRandomIdGenerator>());
            SubscriptionStoresSettings storeSettings = new SubscriptionStoresSettingsConfigurationParser().CreateSubscriptionStoresSettings();
            var settings = ServiceLocation.GetInstance<ServiceControlsSettings>();
            foreach (var item in settings)
            {
                string subscriptionStoreName = item.Name;
                // These per-iteration locals give each factory closure its own name and settings.
                var s = item;
                // Services with no matching store entry are skipped, with no registration or
                // trace.
                if (storeSettings.DictionarySettings.ContainsKey(subscriptionStoreName))
                {
                    // The service object is built only when the container resolves it, using the
                    // constructor that leaves manager creation to OnServiceHostCreated.
                    container.Register(
                        Component.For<IWcfServiceControl>().Named(subscriptionStoreName).UsingFactoryMethod(() => new SubscriptionStoreServiceService(subscriptionStoreName, storeSettings.DictionarySettings[subscriptionStoreName], s)));
                }
            }
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
