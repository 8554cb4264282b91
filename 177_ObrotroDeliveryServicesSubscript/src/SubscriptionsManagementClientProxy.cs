/*
 * Provides the concrete WCF proxy that SubscriptionsManagementClient creates and uses for a single
 * call. Each contract method forwards its arguments unchanged to the ClientBase channel and
 * returns the channel's result. The proxy has no retry, logging or fault handling of its own, so
 * opening, closing and aborting are left to the caller.
 */
using System.IO;
using System.Collections.Generic;

using System.ServiceModel;
using System.ServiceModel.Channels;

using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsManagement.Contract;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Client
{
    public class SubscriptionsManagementClientProxy : System.ServiceModel.ClientBase<ISubscriptionsManagement>, ISubscriptionsManagement
    {
        /// <summary>
        /// The parameterless constructor leaves ClientBase to find its endpoint in configuration.
        /// SubscriptionsManagementClient uses the binding-and-address overload.
        /// </summary>
        public SubscriptionsManagementClientProxy()
        {
        }

        public SubscriptionsManagementClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        public int GetSubscriptionsCount(string storeServiceRef)
        {
            // Channel is the typed contract channel managed by ClientBase. Any FaultException the
            // service sends is thrown here, and the caller catches it.
            return base.Channel.GetSubscriptionsCount(storeServiceRef);
        }

        public Stream GetAllSubscriptionsKeys(string storeServiceRef)
        {
            // The returned Stream comes from the channel and is passed to the caller as is.
            return base.Channel.GetAllSubscriptionsKeys(storeServiceRef);
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(string storeServiceRef,
                                                          IList<string> subscriptionsKeys)
        {
            return base.Channel.GetSubscriptionsByKeys(storeServiceRef, subscriptionsKeys);
        }

        public void AddOrUpdateSubscriptions(string storeServiceRef, IList<SubscriptionInfoWithUserName> subscriptions)
        {
            base.Channel.AddOrUpdateSubscriptions(storeServiceRef, subscriptions);
        }

        public void MarkSubscriptionsDeleted(string storeServiceRef, IList<string> subscriptionsKeys)
        {
            base.Channel.MarkSubscriptionsDeleted(storeServiceRef, subscriptionsKeys);
        }
    }
}
