/*
 * Builds a subscriptions manager based on the stored client settings. Missing or disabled settings
 * yield a DisabledSubscriptionsManager, and otherwise a SubscriptionsStoreClient is built from
 * those settings. Either one is wrapped in a MonitoringSubscriptionManager.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters;
using Obrotro.DeliveryServices.SubscriptionsStore.Client;
using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionStore
{
    public class SubscriptionsStoreManagerFactory : ISubscriptionsManagerFactory
    {
        public SubscriptionsStoreManagerFactory(ISubscriptionsStoreClientSettings clientSettings)
        {
            ClientSettings = clientSettings;
        }

        private ISubscriptionsStoreClientSettings ClientSettings { get; set; }

        public ISubscriptionsManager Create()
        {
            // The null test comes first so Enabled is never read on null settings, and both cases
            // take the disabled path.
            if (ClientSettings == null || !ClientSettings.Enabled)
            {
                return new MonitoringSubscriptionManager(new DisabledSubscriptionsManager());
            }
            else
            {
                return new MonitoringSubscriptionManager(new SubscriptionsStoreClient(ClientSettings));
            }
        }
    }
}
