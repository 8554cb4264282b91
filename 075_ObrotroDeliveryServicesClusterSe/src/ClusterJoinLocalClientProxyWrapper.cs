namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Obrotro.DeliveryServices.Framework.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
    using Contract;
    using Properties;

    /// <summary>
    /// Local counterpart of ClusterJoinClientProxyWrapper. It offers the join, status and passcode
    /// calls and uses the same per-call open, fault-wrapping and close pattern.
    /// </summary>
    [Localizable(false)]
    public class ClusterJoinLocalClientProxyWrapper : ClientProxyBase<IClientEndpoint, IClusterJoinLocal>, IClusterJoinLocal
    {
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
                // The override is static, so a value set for tests applies to every instance of
                // this class. It is kept apart from the remote wrapper's override.
                return overrideStoreFrontVersion ?? FrameworkControllerBase.FrameworkVersion;
            }
            set
            {
                overrideStoreFrontVersion = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterJoinLocalClientProxyWrapper" /> class.
        /// </summary>
        /// <param name="clientEndpoint">The client endpoint.</param>
        /// <exception cref="ArgumentNullException">clientEndpoint</exception>
        public ClusterJoinLocalClientProxyWrapper(IClientEndpoint clientEndpoint)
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
        protected override ClientBase<IClusterJoinLocal> CreateClient(IClientEndpoint endpoint)
        {
            // This stamps the same version header as the remote wrapper, so the service sees the
            // caller's version on local calls too.
            AddressHeader header = AddressHeader.CreateAddressHeader(VersionNameKey, "http://localhost/Obrotro/DeliveryServices/ClusterService", StoreFrontVersion.ToString());
            var binding = endpoint.GetBinding();
            var uri = endpoint.Uri;
            return new ClusterJoinLocalClientProxy(binding, new EndpointAddress(uri, header));
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            
        }

        /// <summary>
        /// Starts the join cluster.
        /// </summary>
        /// <param name="joinRequest">The join request.</param>
        /// <returns>
        /// Response given after a cluster join
        /// </returns>
        /// <exception cref="ClusterException"></exception>
        public ClusterResponse StartJoinCluster(ClusterJoinRequest joinRequest)
        {
            ClusterJoinLocalClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinLocalClientProxy)GetClientProxy(ClientSettings);
                return clientProxy.StartJoinCluster(joinRequest);
            }
            catch (FaultException e)
            {
                Logger.TraceError("[ClusterJoinLocalClientProxyWrapper::StartJoinCluster] The following WCF fault occured: {0}", e);
                throw new ClusterException(Resources.StartJoinCluster_Exception_Message, e);
            }
            finally 
            {
                CloseConnection(clientProxy, "StartJoinCluster");
            }
        }

        /// <summary>
        /// Gets the join status.
        /// </summary>
        /// <returns>The response value based on a get join cluster request</returns>
        /// <exception cref="ClusterException"></exception>
        public ClusterJoinResponse GetJoinStatus()
        {
            ClusterJoinLocalClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinLocalClientProxy)GetClientProxy(ClientSettings);
                return clientProxy.GetJoinStatus();
            }
            catch (FaultException e)
            {
                Logger.TraceError("[ClusterJoinLocalClientProxyWrapper::GetJoinStatus] The following WCF fault occured: {0}", e);
                throw new ClusterException(Resources.GetStatus_Exception_Message, e);
            }
            finally 
            {
                CloseConnection(clientProxy, "GetJoinStatus");
            }
        }

        /// <summary>
        /// Gets the passcode.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ClusterException"></exception>
        public ClusterPasscodeResponse GetPasscode()
        {
            ClusterJoinLocalClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinLocalClientProxy)GetClientProxy(ClientSettings);
                return clientProxy.GetPasscode();
            }
            catch (FaultException e)
            {
                Logger.TraceError("[ClusterJoinLocalClientProxyWrapper::GetPasscode] The following WCF fault occured: {0}", e);
                // This message reads as a join-cluster failure rather than a passcode one.
                throw new ClusterException(Resources.GetPasscode_Exception_Message, e);
            }
            finally 
            {
                CloseConnection(clientProxy, "GetPasscode");
            }
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        /// <param name="clientProxy">The client proxy.</param>
        /// <param name="proxyMethod">The proxy method.</param>
        private static void CloseConnection(ICommunicationObject clientProxy, string proxyMethod)
        {
            // The proxy is null when GetClientProxy threw before any assignment.
            if (clientProxy != null)
            {
                try
                {
                    // A faulted channel must be aborted, because Close would throw.
                    if (clientProxy.State == CommunicationState.Faulted)
                    {
                        Logger.TraceVerbose("[ClusterJoinLocalClientProxyWrapper::{0}] Aborting proxy", proxyMethod);
                        clientProxy.Abort();
                    }
                    else
                    {
                        Logger.TraceVerbose("[ClusterJoinLocalClientProxyWrapper::{0}] Closing proxy", proxyMethod);
                        clientProxy.Close();
                    }
                }
                catch (Exception)
                {
                    Logger.TraceWarning("[ClusterJoinLocalClientProxyWrapper::{0}] Caught proxy close exception, aborting, state is {1}", proxyMethod, clientProxy.State);
                    clientProxy.Abort();
                }
            }
        }
    }
}
