namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System;
    using Contract;

    /// <summary>
    /// Builds join-service proxies. Remote proxies take their scheme, port and path from
    /// RemoteServiceUri and only swap in the host name; local proxies always use a fixed named pipe
    /// on this machine.
    /// </summary>
    public class ClientProxyFactory : IClientProxyFactory
    {
        /// <summary>
        /// Gets or sets the remote service URI.
        /// </summary>
        /// <value>
        /// The remote service URI.
        /// </value>
        public Uri RemoteServiceUri { get; set; }

        /// <summary>
        /// Initialises and returns an instance of <see cref="IClusterJoin" />.
        /// </summary>
        /// <param name="hostname">The hostname.</param>
        /// <param name="timeout">The timeout value for all proxies.</param>
        /// <returns>
        /// Initialised ClusterJoin proxy object.
        /// </returns>
        public IClusterJoin CreateProxyInstance(string hostname, TimeSpan timeout)
        {
            // A single timeout is applied to send, open and close alike.
            return CreateProxyInstance(hostname, timeout, timeout, timeout);
        }

        /// <summary>
        /// Initialises and returns an instance of <see cref="IClusterJoin" />.
        /// </summary>
        /// <param name="hostname">The hostname.</param>
        /// <param name="sendTimeout">The send timeout.</param>
        /// <param name="openTimeout">The open timeout.</param>
        /// <param name="closeTimeout">The close timeout.</param>
        /// <returns>
        /// Initialised ClusterJoin proxy object.
        /// </returns>
        public IClusterJoin CreateProxyInstance(string hostname, TimeSpan sendTimeout, TimeSpan openTimeout, TimeSpan closeTimeout)
        {
            Logger.TraceVerbose("[ClientProxyFactory::CreateProxyInstance] Initialising new Proxy: Host={0} SendTimeout={1}, OpenTimeout={2}, CloseTimeout={3}", hostname, sendTimeout, openTimeout, closeTimeout);
            var uri = new Uri(string.Format("{0}://{1}:{2}{3}", RemoteServiceUri.Scheme, hostname, RemoteServiceUri.Port, RemoteServiceUri.AbsolutePath));
            Logger.TraceVerbose("[ClientProxyFactory::CreateProxyInstance] Using uri '{0}'", uri.AbsoluteUri);
            // The endpoint is anonymous, so no client credentials are sent. Only the timeouts
            // given by the caller are set on it.
            var endpoint = new Wcf.Configuration.Abstractions.ClientEndpointBase
                                                      {
                                                        AuthenticationMode = Wcf.Configuration.Interfaces.AuthenticationMode.none,
                                                        Uri = uri,
                                                        OpenTimeout = openTimeout,
                                                        CloseTimeout = closeTimeout,
                                                        SendTimeout = sendTimeout
                                                    };
            var proxyWrapper = new ClusterJoinClientProxyWrapper(endpoint);
            return proxyWrapper;
        }


        /// <summary>
        /// Initialises and returns an instance of <see cref="IClusterJoinLocal" />.
        /// </summary>
        /// <param name="timeout">The timeout value for all proxies.</param>
        /// <returns>Initialised ClusterJoin proxy object.</returns>
        public IClusterJoinLocal CreateProxyInstance(TimeSpan timeout)
        {
            Logger.TraceVerbose("[ClientProxyFactory::CreateProxyInstance] Initialising new local Proxy: SendTimeout={0}", timeout);
            // The local proxy ignores RemoteServiceUri and talks to the service over a named pipe
            // on this machine.
            var endpoint = new Wcf.Configuration.Abstractions.ClientEndpointBase
                               {
                                   AuthenticationMode = Wcf.Configuration.Interfaces.AuthenticationMode.none,
                                   Uri = new Uri("net.pipe://localhost/Obrotro/ClusterService"),
                                   OpenTimeout = timeout,
                                   CloseTimeout = timeout,
                                   SendTimeout = timeout
                               };
            var proxyWrapper = new ClusterJoinLocalClientProxyWrapper(endpoint);
            return proxyWrapper;
        }
    }
}
