using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient
{
    /// <summary>
    /// What a ticket is asked for: the user's token, the application, the addresses the gateway
    /// connects to, the STAs that issue tickets, and whether session reliability and a second
    /// ticket are used.
    /// </summary>
    public class STATicketData
    {
        public AccessToken Token { get; set; }

        public string ApplicationName { get; set; }

        public ServiceAddress IcaServerAddress { get; set; }

        public ServiceAddress CgpServerAddress { get; set; }

        public ServiceAddress CgpIcaServerAddress { get; set; }

        public ServiceAddress SslRelayAddress { get; set; }

        public STAGroup StaGroup { get; set; }

        public bool UseSessionReliability { get; set; }

        public bool UseTwoTickets { get; set; }
    }
}
