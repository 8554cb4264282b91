/*
 * Implements the subscriptions manager interface by forwarding each call to a remote WCF service.
 * Every public operation passes a lambda and an operation name to PerformOperation.
 * PerformOperation gets a proxy for the configured endpoint, runs the lambda, closes the proxy and
 * returns the result. Any exception is traced and rethrown as a data-source-unavailable exception
 * that carries the original, and a proxy left open or faulted is aborted in the finally block.
 * CreateClient builds each proxy from the endpoint's binding and URI.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Client 
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
    using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;
    using Obrotro.DeliveryServices.SubscriptionsStore.Client.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsStore.Contract;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    public class SubscriptionsStoreClient : ClientProxyBase<ISubscriptionsStoreClientSettings, IRemoteSubscriptionsManager>, ISubscriptionsManager, IDisposable
    {
        private delegate T PerformOperationDelegate<out T>(SubscriptionsStoreClientProxy proxy);

        private delegate void PerformOperationNoResultDelegate(SubscriptionsStoreClientProxy proxy);

        public SubscriptionsStoreClient(ISubscriptionsStoreClientSettings clientSettings) : base(clientSettings)
        {
            // The base constructor has already run with this argument by the time the check
            // executes, so a null is rejected only after base(clientSettings) has seen it.
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }
        }

        protected override ClientBase<IRemoteSubscriptionsManager> CreateClient(IClientEndpoint endpoint)
        {
            // The empty AddressHeader array gives the endpoint address no extra headers.
            return new SubscriptionsStoreClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri, new AddressHeader[0]));
        }

        /// <summary>
        /// There is nothing to release here, because each operation closes or aborts its own proxy.
        /// </summary>
        public void Dispose()
        {
        }

        public bool Enabled
        {
            get
            {
                return base.ClientSettings.Enabled;
            }
        }

        public void SaveChanges()
        {
            // This call returns nothing, so it goes through the overload that adapts it to return
            // a dummy value.
            this.PerformOperation("SaveChanges", p => p.SaveChanges());
        }

        public List<SubscriptionInfo> GetSubscriptions(string userName)
        {
            // The service result is copied into a new List inside the lambda, so a null result
            // throws within the try block and is reported as a data-source error.
            return this.PerformOperation<List<SubscriptionInfo>>("GetSubscriptions", p => new List<SubscriptionInfo>(p.GetSubscriptions(userName)));
        }

        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            // The operation name differs from the method name, so traces and error messages tell
            // the two GetSubscriptions overloads apart.
            return this.PerformOperation<List<SubscriptionInfo>>("GetSubscriptionsById", p => new List<SubscriptionInfo>(p.GetSubscriptionsById(subscriptionIds)));
        }
        
        public SubscriptionInfo GetSubscription(string userName, string resourceId)
        {
            return this.PerformOperation<SubscriptionInfo>("GetSubscription", p => p.GetSubscription(userName, resourceId));
        }

        public SubscriptionInfo AddSubscription(string userName, string resourceId, string status, SubscriptionProperties properties)
        {
            return this.PerformOperation<SubscriptionInfo>("AddSubscription", p => p.AddSubscription(userName, resourceId, status, properties));
        }

        public OperationResult RemoveSubscription(string userName, string resourceId)
        {
            return this.PerformOperation<OperationResult>("RemoveSubscription", p => p.RemoveSubscription(userName, resourceId));
        }

        public OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData)
        {
            return this.PerformOperation<OperationResult>("UpdateSubscription", p => p.UpdateSubscription(userName, resourceId, updateData));
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            return this.PerformOperation<OperationResult>("UpdateSubscriptionById", p => p.UpdateSubscriptionById(subscriptionId, updateData));
        }

        private void PerformOperation(string operationName, PerformOperationNoResultDelegate op)
        {
            // Wraps the void delegate in one that returns 0, so both kinds of call share one
            // error-handling and cleanup path.
            this.PerformOperation<int>(operationName,
                (SubscriptionsStoreClientProxy p) =>
                    {
                        op(p);
                        return 0;
                    });
        }

        private T PerformOperation<T>(string operationName, PerformOperationDelegate<T> op)
        {
            SubscriptionsStoreClientProxy clientProxy = null;
            try
            {
                // The cast expects the proxy type that CreateClient builds; any mismatch throws
                // InvalidCastException, which is caught below like any other failure.
                clientProxy = (SubscriptionsStoreClientProxy) this.GetClientProxy(base.ClientSettings.Endpoint);
                T result = op(clientProxy);
                // Close runs only after op succeeds; if op throws, the proxy stays open and the
                // finally block aborts it.
                clientProxy.Close();
                return result;
            }
            catch (Exception ex)
            {
                // Every exception is traced with the operation name and the exception itself, not
                // only WCF faults, before being wrapped; callers therefore see a single exception
                // type for any failure.
                SubscriptionsStoreClientTracer.Tracer.WriteError("SubscriptionsStore Client: The following WCF fault occured during '{0}' operation: {1}", operationName, ex);
                throw new SubscriptionsDataSourceUnavailableException(string.Format("Subscriptions Store Client: '{0}' operation error", operationName), ex);
            }
            finally 
            {
                // A proxy that was not closed cleanly, such as one faulted or left open by an
                // exception, is aborted, since Close on a faulted channel would throw again. One whose
                // channel was never made (the service refused the connection) has nothing to abort.
                if (clientProxy != null && (clientProxy.State != CommunicationState.Closed) && (clientProxy.State != CommunicationState.Created))
                {
                    clientProxy.Abort();
                }
            }
        }
    }
}
