/*
 * Keys that choose which SocketPool serves a connection: one pool per plain host and port, or per
 * relay route plus final host, port and connection model. Each key computes its hash and display
 * text once in the constructor, so both reflect the values given then. The keys index
 * SocketPoolManager's shared dictionary.
 */
using System;
using System.Diagnostics;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    [DebuggerDisplay("SocketKey '{host}':'{port}' {GetHashCode(),nq}")]
    internal class SocketKey
    {
        /// <summary>
        /// Remote host
        /// </summary>
        protected internal string host;
        /// <summary>
        /// Remote port
        /// </summary>
        protected internal int port;

        private readonly int hash;

        private readonly string toString;

        internal SocketKey(string host, int port)
        {
            this.host = host;
            this.port = port;
            // The hash is the host's hash XOR the port; a null host fails here.
            hash = host.GetHashCode()^port;
            toString = string.Format("Key: {0}:{1}", host, port);
        }

        public override bool Equals(object o)
        {
            // Equality requires the exact same runtime type, so a plain key never equals an SSL or
            // multiplexed key for the same host and port, and each kind of key gets its own pool.
            if (!GetType().Equals(o.GetType()))
            {
                return false;
            }

            SocketKey k = (SocketKey)o;
            return host == k.host && port == k.port;
        }

        public override int GetHashCode()
        {
            return hash;
        }

        public override string ToString()
        {
            return toString;
        }
    }

    [DebuggerDisplay("MultiplexedSslSocketKey '{proxy}'@'{proxyPort}'->'{host}':'{port}' {GetHashCode(),nq}")]
    internal class MultiplexedSslSocketKey : SocketKey
    {
        /// <summary>
        /// Relay host
        /// </summary>
        protected internal string proxy;
        /// <summary>
        /// Relay port
        /// </summary>
        protected internal int proxyPort;
        /// <summary>
        /// Connection model
        /// </summary>
        protected internal com.obrotro.sdk.security.ssl.ConnectionModel model;

        private readonly int hash;

        private readonly string toString;

        internal MultiplexedSslSocketKey(string proxy, int proxyPort, string host, int port, com.obrotro.sdk.security.ssl.ConnectionModel model)
            : base(host, port)
        {
            this.proxy = proxy;
            this.proxyPort = proxyPort;
            this.model = model;
            // Combines the final target's hash with the relay host's hash and the relay port. The
            // model is left out of the hash but checked by Equals, so keys that differ only in
            // model share a hash yet stay separate.
            hash = base.GetHashCode() ^ proxy.GetHashCode() ^ proxyPort;
            toString = $"{base.ToString()}, proxy={proxy}:{proxyPort}, model={model}";
        }

        public override bool Equals(object o)
        {
            MultiplexedSslSocketKey mssk = o as MultiplexedSslSocketKey;
            if (mssk == null)
            {
                return false;
            }

            return base.Equals(mssk) && proxy == mssk.proxy && proxyPort == mssk.proxyPort && model.Equals(mssk.model);
        }

        public override int GetHashCode()
        {
            return hash;
        }

        public override string ToString()
        {
            return toString;
        }
    }
}
