/*
 * Sends subscription-management calls to a remote WCF service and turns service faults into one
 * local exception type. SubscriptionsManagementClient implements the same contract as the service.
 * Each contract method hands a lambda to PerformOperation, which obtains a
 * SubscriptionsManagementClientProxy, runs the lambda against it, and then closes or aborts that
 * proxy. A FaultException raised during a call is traced and rethrown as
 * SubscriptionsManagementDataSourceException, with the operation name in the message. No proxy is
 * held between calls: each operation gets its proxy through GetClientProxy and tears it down
 * before returning.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsManagement.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Client
{
    /// <summary>
    /// This is a WCF endpoint's client.  
    /// The object is the main interface to communicate with Endpoint. 
    /// </summary>
    public class SubscriptionsManagementClient : ClientProxyBase<IClientEndpoint, ISubscriptionsManagement>, ISubscriptionsManagement
    {
        #region Constructors
        /// <summary>
        /// Rejects a null endpoint settings object, since the binding and address for every proxy
        /// come from it.
        /// </summary>
        public SubscriptionsManagementClient(IClientEndpoint clientSettings)
            : base(clientSettings)
        {
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }
        }

        #endregion

        #region ClientProxyBase

        /// <summary>
        /// Builds a WCF proxy from the endpoint's binding and URI. PerformOperation casts the proxy
        /// it receives to SubscriptionsManagementClientProxy, so that is the type created here.
        /// </summary>
        protected override ClientBase<ISubscriptionsManagement> CreateClient(IClientEndpoint endpoint)
        {
            return new SubscriptionsManagementClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        public int GetSubscriptionsCount(string storeServiceRef)
        {
            // Every contract method follows this pattern: the string is the label used in traces
            // and exception messages, and the lambda performs the remote call on whatever proxy
            // PerformOperation supplies.
            return PerformOperation("GetSubscriptionsCount", p => p.GetSubscriptionsCount(storeServiceRef));
        }

        public Stream GetAllSubscriptionsKeys(string storeServiceRef)
        {
            return PerformOperation("GetAllSubscriptionsKeys", p => p.GetAllSubscriptionsKeys(storeServiceRef));
        }

        public void AddOrUpdateSubscriptions(string storeServiceRef, IList<SubscriptionInfoWithUserName> subscriptions)
        {
            PerformOperation("AddOrUpdateSubscriptions", p => p.AddOrUpdateSubscriptions(storeServiceRef, subscriptions));
        }

        public void MarkSubscriptionsDeleted(string storeServiceRef, IList<string> subscriptionsKeys)
        {
            PerformOperation("MarkSubscriptionsDeleted", p => p.MarkSubscriptionsDeleted(storeServiceRef, subscriptionsKeys));
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(string storeServiceRef, IList<string> subscriptionsKeys)
        {
            return PerformOperation("GetSubscriptions", p => p.GetSubscriptionsByKeys(storeServiceRef, subscriptionsKeys));
        }

        #endregion

        public void Dispose()
        {
        }

        /// <summary>
        /// These delegates take the concrete proxy type, so the lambdas can call contract methods
        /// directly on it.
        /// </summary>
        private delegate T PerformOperationDelegate<out T>(SubscriptionsManagementClientProxy proxy);
        private delegate void PerformOperationNoResultDelegate(SubscriptionsManagementClientProxy proxy);

        private void PerformOperation(string operationName, PerformOperationNoResultDelegate op)
        {
            // Adapts a void operation to the generic overload by returning a dummy 0 that is
            // discarded, so both kinds of call share one close, abort and fault path.
            PerformOperation<int>(operationName, p => { op(p); return 0; });
        }

        private T PerformOperation<T>(string operationName, PerformOperationDelegate<T> op)
        {
            SubscriptionsManagementClientProxy clientProxy = null;
            try
            {
                // Obtains a proxy for this one call. It is released in this same method, whether
                // the call succeeds or fails.
                clientProxy = (SubscriptionsManagementClientProxy)GetClientProxy(ClientSettings);

                var result = op(clientProxy);
                // Closes gracefully only after the operation returns. A Stream result is returned
                // after this Close.
                clientProxy.Close();

                return result;
            }
            catch (FaultException fe)
            {
                SubscriptionsManagementTracer.Tracer.WriteError("SubscriptionsManagementClient: The following WCF fault occured during '{0}' operation: {1}", operationName, fe);
                // Keeps the original fault as the inner exception. Exceptions that are not
                // FaultException skip this block and propagate unchanged, after the finally block
                // runs.
                throw new SubscriptionsManagementDataSourceException(String.Format("Subscriptions Management Client: '{0}' operation error", operationName), fe);
            }
            finally
            {
                // After a successful Close the state is Closed, so nothing happens. If the
                // operation or Close threw, the proxy is still open or faulted, and Abort releases
                // it without another graceful close that could throw.
                if (clientProxy != null && clientProxy.State != CommunicationState.Closed)
                {
                    clientProxy.Abort();
                }
            }
        }
    }

    #region Exceptions
    /// <summary>
    /// Raised by PerformOperation when the service returns a WCF fault. The message names the
    /// operation, and the fault is the inner exception.
    /// </summary>
    public class SubscriptionsManagementDataSourceException : Exception
    {
        public SubscriptionsManagementDataSourceException() { }

        public SubscriptionsManagementDataSourceException(string message)
            : base(message) { }

        public SubscriptionsManagementDataSourceException(string message, Exception inner)
            : base(message, inner) { }

        protected SubscriptionsManagementDataSourceException(System.Runtime.Serialization.SerializationInfo info,
                                                             System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
    #endregion
}
