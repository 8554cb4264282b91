namespace com.obrotro.wing.core.xmlclient
{
    using com.obrotro.wing.core.xmlclient.socketpool;

    /// <summary>
    /// What the XML client needs to talk to a server: the socket settings (timeouts, pooling), how
    /// often a request is tried, the socket factory built from those settings, and the static
    /// environment of the caller.
    /// </summary>
    public class IOConfig : SocketIoConfig
    {
        public IOConfig(int socketTimeoutMillis, int socketConnectTimeoutMillis, int requestLimitCount,
                        bool socketPooling, int numberOfPooledSockets, StaticEnvironmentAdaptor staticEnvironmentAdaptor)
            : base(socketPooling, numberOfPooledSockets, socketTimeoutMillis, socketConnectTimeoutMillis)
        {
            RequestLimitCount = requestLimitCount;
            StaticEnvironmentAdaptor = staticEnvironmentAdaptor;
            SocketFactory = new SocketFactory(this);
        }

        public int RequestLimitCount { get; private set; }

        public StaticEnvironmentAdaptor StaticEnvironmentAdaptor { get; private set; }

        public SocketFactory SocketFactory { get; private set; }

        /// <summary>
        /// Closes the pooled sockets.
        /// </summary>
        public void dispose()
        {
            SocketFactory.dispose();
        }
    }
}
