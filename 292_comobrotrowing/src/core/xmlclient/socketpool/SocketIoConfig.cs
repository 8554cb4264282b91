/*
 * Immutable settings read once by the SocketFactory constructor: whether to pool, the minimum
 * number of idle sockets per pool, the read timeout set on each socket handed out, and the connect
 * timeout used when creating one.
 */
using System.Xml.Serialization;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    public class SocketIoConfig
    {
        public SocketIoConfig(bool socketPooling, int numberOfPooledSockets, 
                              int socketTimeoutMillis, int socketConnectTimeoutMillis)
        {
            SocketPoolingInUse = socketPooling;
            NumberOfPooledSockets = numberOfPooledSockets;
            SocketTimeoutMillis = socketTimeoutMillis;
            SocketConnectTimeoutMillis = socketConnectTimeoutMillis;
        }

        public bool SocketPoolingInUse { get; private set; }
        public int NumberOfPooledSockets { get; private set; }
        public int SocketTimeoutMillis { get; private set; }
        public int SocketConnectTimeoutMillis { get; private set; }
    }
}
