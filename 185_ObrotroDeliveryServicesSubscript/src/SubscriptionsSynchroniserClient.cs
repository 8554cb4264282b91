/*
 * Calls the remote subscriptions synchronise service for callers that use the
 * ISubscriptionsSynchronise contract. The settings supply the endpoint, and CreateClient turns it
 * into a proxy with that endpoint's binding and address. Each operation gets a proxy from the base
 * class, makes one call and closes it. WCF faults are logged through the shared tracer and
 * rethrown wrapped in this assembly's exception types, and any proxy still not closed at the end
 * is aborted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Helpers;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client
{
    public class SubscriptionsSynchroniserClient : ClientProxyBase<ISubscriptionsSynchroniserClientSettings, ISubscriptionsSynchronise>,
                                  ISubscriptionsSynchronise
    {
        public SubscriptionsSynchroniserClient(ISubscriptionsSynchroniserClientSettings clientSettings)
            : base(clientSettings)
        {
            // A null settings object is rejected here, after the base constructor has already been
            // handed it.
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }
        }
        
        /// <summary>
        /// Builds the concrete proxy type that every operation below casts to.
        /// </summary>
        protected override ClientBase<ISubscriptionsSynchronise> CreateClient(IClientEndpoint endpoint)
        {
            return new SubscriptionsSynchroniserClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        /// <summary>
        /// Dispose releases nothing; each operation already closes or aborts its own proxy.
        /// </summary>
        public void Dispose()
        {
        }

        public Stream GetChangedSubscriptionKeys(DateTime updatedSince, string storeName)
        {
            SubscriptionsSynchroniserClientProxy proxy = null;

            try
            {
                // The cast expects the type CreateClient returns; any other proxy type throws
                // InvalidCastException, which is not wrapped.
                proxy = (SubscriptionsSynchroniserClientProxy)GetClientProxy(ClientSettings.Endpoint);
                Stream subscriptionKeys = proxy.GetChangedSubscriptionKeys(updatedSince, storeName);
                proxy.Close();
                return subscriptionKeys;
            }
            catch (FaultException faultException)
            {
                // Only FaultException is caught and wrapped; timeouts and other communication
                // errors propagate unchanged, though the finally block still aborts the proxy.
                SynchroniserClientTracer.Tracer.WriteError("SubscriptionsSynchronise Client: The following WCF fault occured during GetChangedSubscriptionKeys: {0}", faultException);
                throw new SubscriptionsSynchroniserDataSourceException("SubscriptionsSynchronise Client: error performing GetChangedSubscriptionKeys", faultException);
            }
            finally
            {
                // A successful call leaves the proxy Closed; after any exception it may be open or
                // faulted, so it is aborted, because Close on a faulted channel would throw again.
                if (proxy != null && proxy.State != CommunicationState.Closed)
                {
                    proxy.Abort();
                }
            }
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptions(IList<string> subscriptionKeys, string storeName)
        {
            SubscriptionsSynchroniserClientProxy proxy = null;

            try
            {
                proxy = (SubscriptionsSynchroniserClientProxy)GetClientProxy(ClientSettings.Endpoint);
                // The reply is copied into a new list before the proxy is closed; a null reply
                // makes the List constructor throw ArgumentNullException, which propagates
                // unwrapped after the abort.
                var subscriptionInfo = new List<SubscriptionInfoWithUserName>(proxy.GetSubscriptions(subscriptionKeys, storeName));
                proxy.Close();
                return subscriptionInfo;
            }
            catch (FaultException faultException)
            {
                SynchroniserClientTracer.Tracer.WriteError("SubscriptionsSynchronise Client: The following WCF fault occured during GetSubscriptions: {0}", faultException);
                throw new SubscriptionsSynchroniserDataSourceException("SubscriptionsSynchronise Client: error performing GetSubscriptions", faultException);
            }
            finally
            {
                if (proxy != null && proxy.State != CommunicationState.Closed)
                {
                    proxy.Abort();
                }
            }
        }

        public void NotifySynchronisationStart()
        {
            SubscriptionsSynchroniserClientProxy proxy = null;

            try
            {
                proxy = (SubscriptionsSynchroniserClientProxy)GetClientProxy(ClientSettings.Endpoint);
                proxy.NotifySynchronisationStart();
                proxy.Close();
            }
            catch (FaultException faultException)
            {
                SynchroniserClientTracer.Tracer.WriteError("SubscriptionsSynchronise Client: The following WCF fault occured during NotifySynchronisationStarted: {0}", faultException);
                // Unlike the two data calls, a fault here is wrapped in
                // SubscriptionsSynchroniserException rather than the data-source exception, so
                // callers can tell the two failures apart.
                throw new SubscriptionsSynchroniserException("SubscriptionsSynchronise Client: error performing NotifySynchronisationStarted", faultException);
            }
            finally
            {
                if (proxy != null && proxy.State != CommunicationState.Closed)
                {
                    proxy.Abort();
                }
            }
        }
     
    }
}
