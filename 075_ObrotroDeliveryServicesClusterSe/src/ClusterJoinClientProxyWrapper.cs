namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Obrotro.DeliveryServices.Framework.Abstractions;
    using Contract;
    using Wcf.Configuration.Abstractions;
    using Wcf.Configuration.Interfaces;
    using Properties;

    /// <summary>
    /// Remote proxy for the join calls. Each call opens its own client, and the finally block
    /// always closes or aborts it. Only FaultException is turned into ClusterException; timeouts
    /// and other communication errors pass through unchanged.
    /// </summary>
    [Localizable(false)]
    public class ClusterJoinClientProxyWrapper : ClientProxyBase<IClientEndpoint, IClusterJoin>, IClusterJoin
    {
        /// <summary>
        /// This name and the namespace used in CreateClient must match what the service reads to
        /// find the caller's version.
        /// </summary>
        private const string VersionNameKey = "DeliveryServicesVersion";
        /// <summary>
        /// Used for testing purposes, allows us to override the StoreFront version
        /// </summary>
        private static Version overrideStoreFrontVersion;

        /// <summary>
        /// Gets or sets the store front version.
        /// </summary>
        /// <value>
        /// The store front version.
        /// </value>
        public Version StoreFrontVersion
        {
            get
            {
                // The override is static, so setting it through any instance changes the version
                // stamped by every instance in the process until it is set back to null.
                return overrideStoreFrontVersion ?? FrameworkControllerBase.FrameworkVersion;
            }
            set
            {
                overrideStoreFrontVersion = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterJoinClientProxyWrapper" /> class.
        /// </summary>
        /// <param name="clientEndpoint">The client endpoint.</param>
        /// <exception cref="ArgumentNullException">clientEndpoint</exception>
        public ClusterJoinClientProxyWrapper(IClientEndpoint clientEndpoint)
            : base(clientEndpoint)
        {
            if (clientEndpoint == null)
            {
                throw new ArgumentNullException("clientEndpoint");
            }
        }

        /// <summary>
        /// Creates the client channel.
        /// </summary>
        /// <param name="endpoint">Endpoint with details of the communication channel.</param>
        /// <returns>
        /// Client instance used to communicate with server
        /// </returns>
        protected override ClientBase<IClusterJoin> CreateClient(IClientEndpoint endpoint)
        {
            // The version goes in as an address header, so it rides on every message sent through
            // this client. If both the override and the framework version are null, this line
            // throws.
            AddressHeader header = AddressHeader.CreateAddressHeader(VersionNameKey, "http://localhost/Obrotro/DeliveryServices/ClusterService", StoreFrontVersion.ToString());
            var binding = endpoint.GetBinding();
            var uri = endpoint.Uri;
            return new ClusterJoinClientProxy(binding, new EndpointAddress(uri, header));
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Do the authorization.
        /// </summary>
        /// <param name="clusterRequest">The cluster request.</param>
        /// <returns>
        /// The Response based on the outcome of a cluster request
        /// </returns>
        /// <exception cref="ClusterException"></exception>
        public ClusterAuthorizationResponse DoAuthorization(ClusterAuthorizationRequest clusterRequest)
        {
            ClusterJoinClientProxy clientProxy = null;
            try
            {
                // The cast assumes GetClientProxy hands back the client built by CreateClient.
                clientProxy = (ClusterJoinClientProxy)GetClientProxy(ClientSettings);
                return clientProxy.DoAuthorization(clusterRequest);
            }
            catch (FaultException e)
            {
                Logger.TraceError("[ClusterJoinClientProxyWrapper::DoAuthorization] The following WCF fault occured: {0}", e);
                throw new ClusterException(Resources.DoAuthorization_Exception_Message, e);
            }
            finally 
            {
                CloseConnection(clientProxy, "DoAuthorization");
            }
        }

        /// <summary>
        /// Gets the cluster details.
        /// </summary>
        /// <param name="clusterRequest">The cluster request.</param>
        /// <returns>
        /// The Response greoup based on parsing a cluster request
        /// </returns>
        /// <exception cref="ClusterException"></exception>
        public ClusterDetailsResponse GetClusterDetails(ClusterDetailsRequest clusterRequest)
        {
            ClusterJoinClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinClientProxy)GetClientProxy(ClientSettings);
                return clientProxy.GetClusterDetails(clusterRequest);;
            }
            catch (FaultException e)
            {
                Logger.TraceError("[ClusterJoinClientProxyWrapper::GetClusterDetails] The following WCF fault occured: {0}", e);
                throw new ClusterException(Resources.GetClusterDetails_Exception_Message, e);
            }
            finally 
            {
                CloseConnection(clientProxy, "GetClusterDetails");
            }
        }


        /// <summary>
        /// Confirms the joiner setup.
        /// </summary>
        /// <param name="clusterRequest">The cluster request.</param>
        /// <returns>
        /// The Response group based on a cluster request
        /// </returns>
        /// <exception cref="ClusterException"></exception>
        public ClusterConfirmResponse ConfirmJoinerSetup(ClusterConfirmRequest clusterRequest)
        {
            ClusterJoinClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinClientProxy)GetClientProxy(ClientSettings);
                return clientProxy.ConfirmJoinerSetup(clusterRequest);
            }
            catch (FaultException e)
            {
                Logger.TraceError("[ClusterJoinClientProxyWrapper::ConfirmJoinerSetup] The following WCF fault occured: {0}", e);
                throw new ClusterException(Resources.ConfirmJoinerSetup_Exception_Message, e);
            }
            finally 
            {
                CloseConnection(clientProxy, "ConfirmJoinerSetup");
            }
        }

        /// <summary>
        /// Confirms the setup complete.
        /// </summary>
        /// <param name="clusterRequest">The cluster request.</param>
        /// <returns></returns>
        /// <exception cref="ClusterException"></exception>
        public ClusterResponse ConfirmSetupComplete(ClusterCompleteRequest clusterRequest)
        {
            ClusterJoinClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinClientProxy)GetClientProxy(ClientSettings);
                return clientProxy.ConfirmSetupComplete(clusterRequest);
            }
            catch (FaultException e)
            {
                Logger.TraceError("[ClusterJoinClientProxyWrapper::ConfirmSetupComplete] The following WCF fault occured: {0}", e);
                // This reuses the confirm-joiner message, so a failure here reads the same as a
                // ConfirmJoinerSetup failure.
                throw new ClusterException(Resources.ConfirmJoinerSetup_Exception_Message, e);
            }
            finally 
            {
                CloseConnection(clientProxy, "ConfirmSetupComplete");
            }
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        /// <param name="clientProxy">The client proxy.</param>
        /// <param name="proxyMethod">The proxy method.</param>
        private static void CloseConnection(ICommunicationObject clientProxy, string proxyMethod)
        {
            // The proxy is null when GetClientProxy threw before any assignment, and then there is
            // nothing to close.
            if (clientProxy != null)
            {
                try
                {
                    // Calling Close on a faulted channel throws, so a faulted channel is aborted
                    // instead.
                    if (clientProxy.State == CommunicationState.Faulted)
                    {
                        Logger.TraceVerbose("[ClusterJoinClientProxyWrapper::{0}] Aborting proxy", proxyMethod);
                        clientProxy.Abort();
                    }
                    else
                    {
                        Logger.TraceVerbose("[ClusterJoinClientProxyWrapper::{0}] Closing proxy", proxyMethod);
                        clientProxy.Close();
                    }
                }
                catch (Exception)
                {
                    Logger.TraceWarning("[ClusterJoinClientProxyWrapper::{0}] Caught proxy close exception, aborting, state is {1}", proxyMethod, clientProxy.State);
                    clientProxy.Abort();
                }
            }
        }
    }
}
