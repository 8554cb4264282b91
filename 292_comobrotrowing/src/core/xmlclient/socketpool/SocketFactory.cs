/*
 * Hands out connections, either from the shared pools of SocketPoolManager or as fresh unpooled
 * connections, depending on the config given to the constructor. The plain, SSL and relayed SSL
 * variants each first check that the factory is still alive, and each ends by applying the
 * configured read timeout. After dispose, a pooling factory refuses further use, while a
 * non-pooling one keeps working. createLocalSocket also serves as the creation callback that
 * SocketPool uses for plain keys.
 */
using System;
using System.IO;
using System.Net.Sockets;
using com.obrotro.sdk.security;
using com.obrotro.sdk.security.ssl;
using Utilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;


namespace com.obrotro.wing.core.xmlclient.socketpool
{

    public class SocketFactory
    {
        /// <summary>
        /// Shared by every factory and advanced only by getSrcPort, so source ports cycle across
        /// all callers in the process.
        /// </summary>
        private static int localPort = 6000;
        private const int RetryLimit = 2;
        private const int LastSocketNum = 65535;

        private readonly bool socketPooling;
        private SocketPoolManager socketPoolManager;
        private readonly int socketTimeoutMillis;
        private readonly int socketCreationTimeoutMillis;

        internal static WingSocket createLocalSocket(string remoteHost, int remotePort, int connectTimeout)
        {
            Exception lastException = null;

            // There are two attempts: the first passes 0 as the source port and the second passes
            // the next port from getSrcPort. IOException and SocketException are kept and retried,
            // while any other exception escapes at once. If both attempts fail, the last exception
            // caught is rethrown.
            for (int i = 0; i < RetryLimit; i++)
            {
                try
                {
                    int srcPort = i == 0 ? 0 : getSrcPort();
                    WingSocket socket = new WingSocket(remoteHost, remotePort, srcPort, connectTimeout)
                    {
                        SoTimeout = 60000
                    };
                    return socket;
                }
                catch (IOException e)
                {
                    lastException = e;
                }
                catch (SocketException se)
                {
                    lastException = se;
                }
            }

            //Here if host is unreachable due to some reason, while exception is generated wrt "No route to host".
            throw lastException;
        }

        private static int getSrcPort()
        {
            // Pre-increment, so the first call returns 6001. At the top it wraps: 65534 becomes
            // 65535, which is not below the limit, so 6000 is returned.
            if (++localPort >= LastSocketNum)
                localPort = 6000;

            return localPort;
        }

        public SocketFactory(SocketIoConfig ioConfig)
        {
            socketTimeoutMillis = ioConfig.SocketTimeoutMillis;
            socketCreationTimeoutMillis = ioConfig.SocketConnectTimeoutMillis;

            // The manager exists only when pooling is on; only in that case does isAlive read a
            // null manager as disposed.
            if (ioConfig.SocketPoolingInUse)
            {
                socketPoolManager = new SocketPoolManager(ioConfig.NumberOfPooledSockets, socketTimeoutMillis);
                socketPooling = true;
            }
        }

        public bool IsSocketPoolingEnabled
        {
            get
            {
                alive();
                return socketPooling;
            }
        }

        public void destroySocket(IWingSocket socket)
        {
            alive();

            ObrotroPooledSocket pooledSocket = socket as ObrotroPooledSocket;
            if (pooledSocket != null)
            {
                socketPoolManager.destroySocket(pooledSocket);
            }
            else
            {
                socket.Close();
            }
        }

        public IWingSocket createSocket(string host, int port)
        {
            alive();
            IWingSocket socket;

            if (socketPooling)
            {
                socket = socketPoolManager.getSocket(host, port, socketCreationTimeoutMillis);
                try
                {
                    // A reused pooled connection that already has unread bytes is swapped in place
                    // for a new one before the caller gets it. If the check itself fails, the
                    // connection is swapped as well, and the caller still receives the same
                    // wrapper.
                    if (streamHasDataAvailable(socket.Stream))
                    {
                        socketPoolManager.replaceSocket((ObrotroPooledSocket)socket, socketCreationTimeoutMillis);
                    }
                }
                catch (Exception e)
                {
                    WingTraceHelper.SocketPoolTracer.WriteError("exception thrown: {0}", e);
                    socketPoolManager.replaceSocket((ObrotroPooledSocket)socket, socketCreationTimeoutMillis);
                }
            }
            else
            {
                socket = createLocalSocket(host, port, socketCreationTimeoutMillis);
            }

            if (socket != null)
            {
                socket.SoTimeout = socketTimeoutMillis;
            }

            return socket;
        }

        private static bool streamHasDataAvailable(Stream stream)
        {
            // A stream that cannot report pending data counts as having some, which makes
            // createSocket replace the connection.
            if (stream is NetworkStream)
            {
                return ((NetworkStream) stream).DataAvailable;
            }
            
            WingTraceHelper.SocketPoolTracer.WriteInformation("could not check for DataAvailable - assume there was still some data");
            return true;
        }

        public IWingSocket createSslSocket(string host, int port, ConnectionModel model)
        {
            alive();

            // As in createSocket, the pooled path looks up the pool by host, port and, here, the
            // model; no pending-data check is done.
            IWingSocket socket = socketPooling
                ? socketPoolManager.getSslSocket(host, port, model, socketCreationTimeoutMillis)
                : SslSocketFactory.createSslSocket(host, port, model, socketCreationTimeoutMillis);

            if (socket != null)
            {
                socket.SoTimeout = socketTimeoutMillis;
            }

            return socket;
        }

        public IWingSocket createMultiplexedSslSocket(string relayHost, int relayPort, string finalHost, int finalPort, ConnectionModel model)
        {
            alive();
            IWingSocket socket;

            if (socketPooling)
            {
                socket = socketPoolManager.getMultiplexedSslSocket(relayHost, relayPort, finalHost, finalPort, model, socketCreationTimeoutMillis);
            }
            else
            {
                socket = SslSocketFactory.createMultiplexedSslSocket(relayHost, relayPort, finalHost, finalPort, model, socketCreationTimeoutMillis);
            }

            if (socket != null)
            {
                socket.SoTimeout = socketTimeoutMillis;
            }

            return socket;
        }

        public void dispose()
        {
            // Calling this twice is harmless, because the second call finds the manager already
            // null.
            if (socketPoolManager != null)
            {
                socketPoolManager.dispose();
                socketPoolManager = null;
            }
        }

        private bool isAlive()
        {
            // Always true without pooling, so such a factory never reports disposal.
            return !socketPooling || socketPoolManager != null;
        }

        private void alive()
        {
            if (!isAlive())
            {
                throw new InvalidOperationException("SocketFactory used after disposal");
            }
        }
    }
}
