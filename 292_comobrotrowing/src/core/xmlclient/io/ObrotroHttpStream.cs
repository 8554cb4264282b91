using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Private.Logging;

namespace com.obrotro.wing.core.xmlclient.io
{
    /// <summary>
    /// One HTTP conversation over a single socket. Every constructor either leaves both streams set
    /// up and the stream open, or throws a WireException that carries the server and port or the
    /// original SSL or SOCKS5 exception.
    /// </summary>
    public class ObrotroHttpStream : ObrotroDataStream
    {
        /// <summary>
        /// Host on which to send item requests.
        /// </summary>
        private readonly Utilities.IWingSocket httpSocket;

        /// <summary>
        /// Whether the conversation is currently open or closed.
        /// </summary>
        private bool open;

        /// <summary>
        /// Whether or not we should destroy the connection when this stream is closed.
        /// </summary>
        private bool bDestroyOnClose = false;

        /// <summary>
        /// Similar to host but used to specify IO parameters. Includes options and timeouts.
        /// </summary>
        private readonly IOConfig ioConfig;

        /// <summary>
        /// Create a connection to the specified obrotroServer on the standard http port
        /// </summary>
        /// <param name="ioConfig">IO config for the connection.</param>
        /// <param name="obrotroServer">Server to connect to.</param>
        /// <exception cref="com.obrotro.wing.core.xmlclient.types.WireException"></exception>
        public ObrotroHttpStream(IOConfig ioConfig, string obrotroServer) : this(ioConfig, obrotroServer, 80)
        {
        }

        /// <summary>
        /// Create a connection to the specified obrotroServer/obrotroServerPort.
        /// </summary>
        /// <param name="ioConfig">IO config for the connection.</param>
        /// <param name="obrotroServer">Server to connect to.</param>
        /// <param name="obrotroServerPort">Port to connect on.</param>
        /// <exception cref="com.obrotro.wing.core.xmlclient.types.WireException"></exception>
        public ObrotroHttpStream(IOConfig ioConfig, string obrotroServer, int obrotroServerPort)
        {
            this.ioConfig = ioConfig;
            try
            {
                httpSocket = ioConfig.SocketFactory.createSocket(obrotroServer, obrotroServerPort);
                setupSocket(false);
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.Net.Sockets.SocketException)
            {
                // The two- and three-argument constructors open plain sockets only. The IO failure
                // is traced in full and rethrown as ConnectionRefused naming the target server and
                // port.
                WingTraceHelper.NetworkTracer.WriteError("ObrotroHttpStream: exception={0}", e);
                throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_ConnectionRefused, new object[] { obrotroServer, obrotroServerPort });
            }
        }

        /// <summary>
        /// Create a connection to the specified obrotroServer/obrotroServerPort.
        /// </summary>
        /// <param name="ioConfig">IO config for the connection.</param>
        /// <param name="obrotroServer">Server to connect to.</param>
        /// <param name="obrotroServerPort">Port to connect on.</param>
        /// <param name="useHttps">Whether to use SSL.</param>
        /// <exception cref="com.obrotro.wing.core.xmlclient.types.WireException"></exception>
        public ObrotroHttpStream(IOConfig ioConfig, string obrotroServer, int obrotroServerPort, bool useHttps)
        {
            this.ioConfig = ioConfig;
            try
            {
                if (useHttps)
                {
                    // Create a connection using the specified configuration.
                    com.obrotro.sdk.security.ssl.ConnectionModel cm = new com.obrotro.sdk.security.ssl.ConnectionModel(obrotroServer);
                    httpSocket = ioConfig.SocketFactory.createSslSocket(obrotroServer, obrotroServerPort, cm);
                }
                else
                {
                    httpSocket = ioConfig.SocketFactory.createSocket(obrotroServer, obrotroServerPort);
                }
                // Direct HTTPS still passes false here, so only the relay constructor marks the
                // input stream for SSL-specific first-read errors.
                setupSocket(false);
            }
            catch (com.obrotro.sdk.security.exceptions.SslException e)
            {
                // SSL and SOCKS5 failures are handled ahead of the general IO cases, so they keep
                // their own error ids and the original exception is kept as the root cause.
                WingTraceHelper.NetworkTracer.WriteError("ObrotroHttpStream (https): SslE={0}", e);

                com.obrotro.wing.core.xmlclient.types.WireException myWireE = new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_SslErrorGeneralError) { RootCause = e, RootCauseMessage = e.getLocalizedMessage() };
                throw myWireE;
            }
            catch (com.obrotro.sdk.security.exceptions.Socks5Exception e)
            {
                WingTraceHelper.NetworkTracer.WriteError("ObrotroHttpStream (https): SocksE(error Message={0}): {1}", e.Message, e);

                com.obrotro.wing.core.xmlclient.types.WireException myWireE = new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_SocksErrorGeneralError) { RootCause = e, RootCauseMessage = e.getLocalizedMessage() };
                throw myWireE;
            }
            catch (System.IO.IOException e)
            {
                WingTraceHelper.NetworkTracer.WriteError("ObrotroHttpStream (https): exception={0}", e);

                throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_ConnectionRefused, new object[] { obrotroServer, obrotroServerPort });
            }
            catch (System.Net.Sockets.SocketException e)
            {
                WingTraceHelper.NetworkTracer.WriteError("ObrotroHttpStream (https): exception={0}", e);
                throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_ConnectionRefused, new object[] { obrotroServer, obrotroServerPort });
            }
        }

        /// <summary>
        /// Create an SSL stream from a relay to a server.
        /// </summary>
        /// <param name="ioConfig">IO config for the connection.</param>
        /// <param name="obrotroServer">Hostname for the server we want to connect to.</param>
        /// <param name="obrotroServerPort">Port for the server we want to connect to.</param>
        /// <param name="relayServer">Hostname of the server to relay through.</param>
        /// <param name="relayServerPort">Port to use on the relay server.</param>
        /// <exception cref="com.obrotro.wing.core.xmlclient.types.WireException"></exception>
        public ObrotroHttpStream(IOConfig ioConfig, string obrotroServer, int obrotroServerPort, string relayServer, int relayServerPort)
        {
            this.ioConfig = ioConfig;
            try
            {
                // We will never end up here without relaying - Only http gets directed straight (see BuildConfig)
                com.obrotro.sdk.security.ssl.ConnectionModel cm = new com.obrotro.sdk.security.ssl.ConnectionModel(obrotroServer);
                // The socket connects to the relay and is multiplexed through it to the target.
                // The target name, not the relay, builds the connection model.
                httpSocket = ioConfig.SocketFactory.createMultiplexedSslSocket(relayServer, relayServerPort, obrotroServer, obrotroServerPort, cm);
                setupSocket(true);
            }
            catch (com.obrotro.sdk.security.exceptions.SslException e)
            {
                WingTraceHelper.NetworkTracer.WriteError("ObrotroHttpStream (relay): SslE={0}", e);

                com.obrotro.wing.core.xmlclient.types.WireException myWireE = new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_SslErrorGeneralError) { RootCause = e, RootCauseMessage = e.getLocalizedMessage() };
                throw myWireE;
            }
            catch (com.obrotro.sdk.security.exceptions.Socks5Exception e)
            {
                WingTraceHelper.NetworkTracer.WriteError("ObrotroHttpStream (relay): SocksE(error Message={0}): {1}", e.Message, e);

                com.obrotro.wing.core.xmlclient.types.WireException myWireE = new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_SocksErrorGeneralError) { RootCause = e, RootCauseMessage = e.getLocalizedMessage() };
                throw myWireE;
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.Net.Sockets.SocketException)
            {
                WingTraceHelper.NetworkTracer.WriteError("ObrotroHttpStream (relay): IoE={0}", e);

                // Unlike the direct constructors, an IO failure here names the relay host and port
                // rather than the target, and uses the SSL connection-failure id.
                throw new com.obrotro.wing.core.xmlclient.types.WireException(com.obrotro.wing.core.xmlclient.types.WireException.ErrorId_ConnectionFailedSsl, new object[] { relayServer, relayServerPort });
            }
        }

        /// <summary>
        /// Close the data stream, destroying the connection if specified.
        /// </summary>
        /// <param name="bDestroyConnection">Whether to destroy the connection.</param>
        public override void close(bool bDestroyConnection)
        {
            // Closing twice does nothing. The flag is cleared before any socket work, so a close
            // that throws is not attempted again.
            if (!open)
                return;
            try
            {
                open = false;
                if (httpSocket != null)
                {
                    // Destruction can be requested by the caller or by an earlier
                    // destroyOnClose(). That request applies once and is cleared after use.
                    if (bDestroyConnection || bDestroyOnClose)
                    {
                        // Destroying goes back through the factory that created the socket. The
                        // other path uses the socket's own Close.
                        ioConfig.SocketFactory.destroySocket(httpSocket);
                        WingPrivateLogger.LogPooledSocketDestroyed();
                        bDestroyOnClose = false;
                    }
                    else
                    {
                        httpSocket.Close();
                    }
                }
            }
            catch( System.IO.IOException e)
            {
                // IO errors on close are traced and swallowed, so close can be called on error
                // paths without raising a second exception.
                WingTraceHelper.NetworkTracer.WriteError("close: exception={0}", e);
            }
        }

        /// <summary>
        /// Indicate that this connection is to be destroyed when closed.
        /// </summary>
        public void destroyOnClose()
        {
            // Takes effect on the next close(false). close(true) destroys the connection
            // regardless.
            bDestroyOnClose = true;
        }

        /// <summary>
        /// Set up the input and output streams on the sockets.
        /// </summary>
        private void setupSocket( bool useSsl )
        {
            // Both wrappers share the socket's single stream, so requests and responses travel
            // over the same connection.
            inStream = new HttpDataInputStream(httpSocket.Stream, useSsl);
            outStream = new HttpDataOutputStream(httpSocket.Stream);
            open = true;
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        public void finalize()
        {
            // This is an ordinary public method, not a C# finalizer, so the garbage collector
            // never calls it. It closes without forcing destruction.
            close(false);
        }
    }
}
