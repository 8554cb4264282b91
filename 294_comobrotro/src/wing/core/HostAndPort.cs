using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core
{
    /// <summary>
    /// A host name or address with an optional port, such as "gateway.example:443".
    /// </summary>
    public sealed class HostAndPort
    {
        public HostAndPort(string host, int? port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; private set; }

        public int? Port { get; private set; }

        /// <summary>
        /// Null for text that is no host, or no host and port.
        /// </summary>
        public static HostAndPort ParseFromString(string hostAndPort)
        {
            string host;
            int? port;
            return HostnameUtilities.TryParseHostAndPort(hostAndPort, out host, out port) ? new HostAndPort(host, port) : null;
        }

        public override string ToString()
        {
            return Port.HasValue ? Host + ":" + Port.Value : Host;
        }
    }
}
