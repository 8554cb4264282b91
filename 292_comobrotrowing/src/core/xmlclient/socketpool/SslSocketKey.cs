/*
 * Pool key for direct SSL connections: host and port plus the connection model, so the same
 * endpoint under different models gets different pools.
 */
using System.Diagnostics;
using com.obrotro.sdk.security.ssl;


namespace com.obrotro.wing.core.xmlclient.socketpool
{
    [DebuggerDisplay("SslSocketKey '{host}':'{port}' {GetHashCode(),nq}")]
    internal class SslSocketKey : SocketKey
    {
        /// <summary>
        /// Conneciton model.
        /// </summary>
        protected internal ConnectionModel model;

        private readonly int hash;

        private readonly string toString;

        internal SslSocketKey(string host, int port, ConnectionModel model)
            : base(host, port)
        {
            this.model = model;
            // This is the same hash a plain SocketKey has for this host and port. Equals still
            // keeps them apart, because the base check demands the same runtime type and the model
            // must match.
            hash = host.GetHashCode()^port;
            toString = base.ToString() + ", model = " + model;
        }

        public override bool Equals(object o)
        {
            SslSocketKey key = o as SslSocketKey;
            if (key == null)
            {
                return false;
            }

            return base.Equals(key) && model.Equals(key.model);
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
