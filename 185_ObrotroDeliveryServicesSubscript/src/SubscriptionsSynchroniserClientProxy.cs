/*
 * WCF client proxy for the synchronise contract. Each operation forwards straight to the channel
 * that ClientBase opens and adds no handling of its own. The constructor that takes a binding and
 * an address raises the receive limit to 2^30 bytes when the binding is TCP.
 */
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client
{
    public class SubscriptionsSynchroniserClientProxy : ClientBase<ISubscriptionsSynchronise>,
                                                        ISubscriptionsSynchronise
    {
        /// <summary>
        /// Equals 2^30 bytes and is applied only when the binding is a NetTcpBinding.
        /// </summary>
        public const long MaxReceivedMessageSize = 1073741824; // 1GB

        /// <summary>
        /// Constructor for Proxy if using default client endpoint
        /// </summary>
        public SubscriptionsSynchroniserClientProxy()
        { }

        /// <summary>
        /// Constructor for a Proxy being passed a binding and endpoint
        /// </summary>
        public SubscriptionsSynchroniserClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
            // Configure for very large message size
            var netTcpBinding = binding as NetTcpBinding;
            // Any other binding type keeps its own MaxReceivedMessageSize; the change is made on
            // the same binding object that was already passed to the base constructor.
            if (netTcpBinding != null)
            {
                netTcpBinding.MaxReceivedMessageSize = MaxReceivedMessageSize;
            }
        }

        public Stream GetChangedSubscriptionKeys(System.DateTime updatedSince, string storeName)
        {
            return Channel.GetChangedSubscriptionKeys(updatedSince, storeName);
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptions(IList<string> subscriptionKeys,
                                                         string storeName)
        {
            return Channel.GetSubscriptions(subscriptionKeys, storeName);
        }

        public void NotifySynchronisationStart()
        {
            Channel.NotifySynchronisationStart();
        }
    }
}
