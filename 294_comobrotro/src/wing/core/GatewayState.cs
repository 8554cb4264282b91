using com.obrotro.wing.config;

namespace com.obrotro.wing.core
{
    /// <summary>
    /// The gateway a request came through, as the store detected it: the launch goes back through
    /// its SSL proxy host and gets its tickets from its STAs.
    /// </summary>
    public class GatewayState
    {
        /// <summary>
        /// The key under which a request keeps its gateway in its operation cache.
        /// </summary>
        public const string GatewayStateKey = "GatewayState";

        public string Name { get; set; }

        public string Address { get; set; }

        public HostAndPort SSLProxyHost { get; set; }

        public STAGroup StaGroup { get; set; }

        public bool EnableSessionReliability { get; set; }

        public bool UseTwoTickets { get; set; }
    }
}
