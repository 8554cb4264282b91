/*
 * Wraps a pooled connection so that callers keep one object and one stream while the connection
 * behind them can be swapped. SocketPool creates it with its key, hands it out, and takes it back
 * through Close. On an I/O failure the pool calls merge with a new connection, which repoints both
 * the wrapper and its ObrotroNetworkStream, so references that callers already hold stay valid.
 */
using System.IO;
using System.Net.Sockets;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Utilities;

namespace com.obrotro.wing.core.xmlclient.socketpool
{

    internal class ObrotroPooledSocket : IWingSocket
    {
        /// <summary>
        /// The current connection. merge replaces it, so each forwarded property reads whichever
        /// connection is live.
        /// </summary>
        private IWingSocket impl;
        private readonly SocketPool socketPool;

        public int SocketConnectionTimeout { get { return impl.SocketConnectionTimeout; } }

        public SocketKey Key { get; private set; }

        public ObrotroPooledSocket(SocketPool socketPool, IWingSocket sock, SocketKey key)
        {
            this.socketPool = socketPool;
            Key = key;
            impl = sock;
            // The stream object is built once here and kept for the wrapper's whole life; merge
            // only changes what it reads from and writes to.
            Stream = new ObrotroNetworkStream(socketPool, this, impl.Stream);
        }

        public string Host
        {
            get { return impl.Host; }
        }

        public int Port
        {
            get { return impl.Port; }
        }

        public bool TcpNoDelay
        {
            get { return impl.TcpNoDelay; }
            set { impl.TcpNoDelay = value; }
        }

        public int? SoLinger
        {
            get { return impl.SoLinger; }
            set { impl.SoLinger = value; }
        }

        public int SoTimeout
        {
            get { return impl.SoTimeout; }
            set { impl.SoTimeout = value; }
        }

        public override string ToString()
        {
            return $"ObrotroPooledSocket({GetHashCode()}:{(Key == null ? "?" : Key.ToString())})";
        }

        Stream IWingSocket.Stream { get{ return Stream; } }

        public ObrotroNetworkStream Stream { get; private set; }

        /// <summary>
        /// Hands the socket back to the pool's available set instead of closing the connection.
        /// </summary>
        public void Close()
        {
            socketPool.returnSocket(this);
        }

        /// <summary>
        /// Force the socket to disconnect.
        /// </summary>
        internal void kill()
        {
            impl.Close();
        }

        /// <summary>
        /// Merge another socket implementation into this one.
        /// </summary>
        /// <param name="socket">the socket to merge</param>
        internal void merge(IWingSocket socket)
        {
            impl = socket;
            Stream.Merge(impl.Stream);
        }

        public Socket UnderlyingNetSocket
        {
            get { return impl.UnderlyingNetSocket; }
        }
    }
}
