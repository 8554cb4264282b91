/*
 * Opens an outgoing TCP connection by resolving the host through DNS and trying each returned
 * address in turn. Addresses whose family the OS lacks are skipped, and an address that fails is
 * closed before the next is tried. The socket can be bound to a local endpoint before connecting,
 * and the connect can be held to a timeout. The static constructor fills the list of supported
 * families before any instance is built. The connected socket is wrapped in a NetworkStream that
 * does not own it, which is why Close shuts down and closes both the socket and the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace Utilities
{
    public class WingSocket : IWingSocket
    {
        public String Host { get; private set; }
        public int Port { get; private set; }

        public int SocketConnectionTimeout { get; private set; }

        private readonly Socket socket;
        private readonly Stream ns;

        private const string localhostString = "localhost";
        private static readonly Tracer tracer;
        /// <summary>
        /// Holds InterNetwork and/or InterNetworkV6, as reported by the OS when the class is first
        /// used; CreateSocket reads it to skip addresses it could not open.
        /// </summary>
        private static readonly List<AddressFamily> supportedAddressFamilies;

        static WingSocket() {
            supportedAddressFamilies = new List<AddressFamily>();
            tracer = WingTraceHelper.SocketPoolTracer;
            if (Socket.SupportsIPv4) {
                tracer.WriteVerbose("Supports IPv4");
                supportedAddressFamilies.Add(AddressFamily.InterNetwork);
            }
            if (Socket.OSSupportsIPv6) {
                tracer.WriteVerbose("Supports IPv6");
                supportedAddressFamilies.Add(AddressFamily.InterNetworkV6);
            }
        }

        public WingSocket(String host, int port, int connectTimeout)
        {
            socket = CreateSocket(host, port, connectTimeout);
            SocketConnectionTimeout = connectTimeout;
            Host = host;
            Port = port;
            // ownsSocket is false, so closing the stream leaves the socket open; Close therefore
            // closes the socket itself after the stream.
            ns = new NetworkStream(socket, false);
        }

        public WingSocket(String host, int port, int localPort, int connectTimeout)
        {
            // Passing "localhost" makes GetLocalEp bind to the wildcard address of the remote
            // address's family, so only localPort is fixed; a localPort of 0 lets the OS pick one.
            socket = CreateSocket(host, port, localhostString, localPort, connectTimeout);
            SocketConnectionTimeout = connectTimeout;
            Host = host;
            Port = port;
            ns = new NetworkStream(socket, false);
        }

        /// <summary>
        /// localHost is either the literal "localhost" or an IP address text for IPAddress.Parse;
        /// it is never looked up in DNS.
        /// </summary>
        public WingSocket(String remoteHost, int remotePort, String localHost, int localPort, int connectTimeout)
        {
            socket = CreateSocket(remoteHost, remotePort, localHost, localPort, connectTimeout);
            SocketConnectionTimeout = connectTimeout;
            Host = remoteHost;
            Port = remotePort;
            ns = new NetworkStream(socket, false);
        }

        public virtual Stream Stream { get { return ns; } }

        public virtual void Close()
        {
            // The stack trace is built only when verbose tracing is on, to log which caller closed
            // the socket without paying for it otherwise.
            if (tracer.TraceVerbose) {
                var stackTrace = new System.Exception().StackTrace;
                tracer.WriteVerbose("socket closed by: {0}", stackTrace);
            }
            // Shutdown stops sends and receives before the stream and socket are closed, in that
            // order.
            socket.Shutdown(SocketShutdown.Both);
            ns.Close();
            socket.Close(3); // similar to Linux's close(fd, linger timeout of 3 secs)
        }

        public virtual int SoTimeout
        {
            get { return socket.ReceiveTimeout; }
            // One value sets both the receive and send timeouts, but the getter reports only the
            // receive timeout.
            set { socket.ReceiveTimeout = socket.SendTimeout = value; }
        }

        public virtual int? SoLinger
        {
            // Returns 0 rather than null when linger is disabled, so a disabled linger and an
            // enabled linger of 0 seconds read the same.
            get { return socket.LingerState.Enabled ? socket.LingerState.LingerTime : 0; }
            set
            {
                // Null turns linger off; any value turns it on with that many seconds.
                var lo = !value.HasValue ? new LingerOption(false, 0) : new LingerOption(true, value.Value);
                socket.LingerState = lo;
            }
        }

        public virtual bool TcpNoDelay
        {
            get { return socket.NoDelay; }
            set { socket.NoDelay = value; }
        }

        public Socket UnderlyingNetSocket
        {
            get { return socket; }
        }


        private static Socket CreateSocket(string host, int port, int connectTimeout) {
            return CreateSocket(host, port, null, 0, connectTimeout);
        }

        /// <summary>
        /// Returns the first socket that connects, in DNS order. For example, with an IPv6 and an
        /// IPv4 address where IPv6 times out, the IPv6 socket is closed, the error is logged, and
        /// the IPv4 socket is returned.
        /// </summary>
        private static Socket CreateSocket(String host, int port, String localHost, int localPort, int connectTimeout) {
            Socket localSocket = null;
            Exception anyException = null;
            // This call sits outside the try, so a name that fails to resolve throws straight to
            // the caller instead of being collected in anyException.
            var ipAddrs = Dns.GetHostAddresses(host);
            foreach (var ipAddr in ipAddrs) {
                tracer.WriteVerbose("Attempting to connect to: {0}", ipAddr);
                try {
                    var remoteEndpoint = new IPEndPoint(ipAddr, port);
                    // A skipped address records no exception; if every address is skipped, the
                    // throw below falls back to the generic exception.
                    if (!supportedAddressFamilies.Contains(remoteEndpoint.AddressFamily)) {
                        tracer.WriteVerbose("Unable to connect to endpoint: {0}, port: {1}, unsupported address family: {2}",
                            ipAddr, port, remoteEndpoint.AddressFamily);
                        continue;
                    }
                    localSocket = new Socket(remoteEndpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    if (localHost != null) {
                        // The local endpoint is built per attempt from the remote address's
                        // family, so an IPv4 remote binds to an IPv4 local address and an IPv6
                        // remote to an IPv6 one.
                        var localEndpoint = GetLocalEp(localHost, localPort, remoteEndpoint.AddressFamily);
                        localSocket.Bind(localEndpoint);
                    }
                    ConnectSocketWithTimeout(localSocket, remoteEndpoint, connectTimeout);   // throw an exception on timeout
                    return localSocket;     // return right away, no need to try more
                }
                catch (Exception e) {
                    tracer.WriteWarning("Error opening socket: {0}", e);
                    anyException = e;
                    if (localSocket != null) {
                        localSocket.Close();
                        localSocket = null;
                    }
                }
            }
            // A socket that failed to connect is closed and cleared in the catch, so a total
            // failure always throws.
            if (localSocket == null) {
                tracer.WriteInformation("Unable to create socket");
                // The exception raised is the one from the last failed address. With two addresses
                // both refusing, the caller sees the second refusal.
                throw anyException ?? new Exception("could not create socket");
            }
            return localSocket;
        }

        /// <summary>
        /// A timeout of 0 or less means a plain blocking Connect with no limit of its own.
        /// </summary>
        private static void ConnectSocketWithTimeout(Socket sock, IPEndPoint remoteEndpoint, int timeoutMillis) {
            if (timeoutMillis <= 0) {
                sock.Connect(remoteEndpoint);
                return;
            }
            var res = sock.BeginConnect(remoteEndpoint, null, null);
            // The wait's return value is not used; success is judged by sock.Connected afterwards,
            // and a socket still unconnected is closed and reported as an IOException that
            // CreateSocket catches.
            res.AsyncWaitHandle.WaitOne(timeoutMillis);
            if (!sock.Connected) {
                sock.Close();
                tracer.WriteInformation("Socket creation timed out");
                throw new IOException("Socket creation timed out!");
            }
        }


        /// <summary>
        /// Only the exact string "localhost" maps to a wildcard address; any other text goes to
        /// IPAddress.Parse, which throws on a host name, and CreateSocket then moves on to the next
        /// remote address.
        /// </summary>
        private static IPEndPoint GetLocalEp(String localHost, int localPort, AddressFamily addrFamily) {
            if (localHost == localhostString) {
                switch (addrFamily) {
                    case AddressFamily.InterNetwork:
                        return new IPEndPoint(IPAddress.Any, localPort);
                    case AddressFamily.InterNetworkV6:
                        return new IPEndPoint(IPAddress.IPv6Any, localPort);
                    default:
                        tracer.WriteInformation("Unsupported address family: {0}", addrFamily);
                        throw new Exception("protocol not supported!");
                }
            }
            return new IPEndPoint(IPAddress.Parse(localHost), localPort);
        }
    }
}
