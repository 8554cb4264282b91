/*
 * Keeps one non-null client settings object from construction and passes it into a new
 * SubscriptionsStoreManagerFactory on each Create call.
 */
using System;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionStore
{
    public class SubscriptionsStoreFactoryFactory : ISubscriptionsManagerFactoryFactory
    {
        private readonly ISubscriptionsStoreClientSettings _clientSettings;

        public SubscriptionsStoreFactoryFactory(ISubscriptionsStoreClientSettings subscriptionsStoreClientSettings)
        {
            // A null argument fails here, at construction, even though
            // SubscriptionsStoreManagerFactory would accept null settings and fall back to its
            // disabled manager.
            if (subscriptionsStoreClientSettings == null)
            {
                throw new ArgumentNullException("subscriptionsStoreClientSettings");
            }

            _clientSettings = subscriptionsStoreClientSettings;
        }

        public ISubscriptionsManagerFactory Create()
        {
            return new SubscriptionsStoreManagerFactory(_clientSettings);
        }
    }
}
