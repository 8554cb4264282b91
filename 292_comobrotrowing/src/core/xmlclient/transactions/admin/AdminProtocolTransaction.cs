/*
 * Sets up admin-protocol transactions: both constructors use the SSL-server form of the base
 * constructor, and every instance marshals with an AdminProtocolMarshaller.
 */
namespace com.obrotro.wing.core.xmlclient.transactions.admin
{
    using com.obrotro.wing.config;
    using com.obrotro.xml.rt;
    using Private.XML_Protocols.xmlclient.transactions.admin;

    /// <summary>
    /// Base class for admin protocol transactions.
    /// </summary>
    public abstract class AdminProtocolTransaction : ParsedTransaction
    {
        public static readonly string ADMIN_PROTOCOL_PATH = "/scripts/ctxadmin/ctxadmin.dll";

        /// <summary>
        /// Takes the path from the connection config's AdminPath and reuses its host as the SSL
        /// server, together with the SSL relay port.
        /// </summary>
        protected AdminProtocolTransaction(IOConfig ioConfig, MPSConnectionConfig connConfig)
            : base(ioConfig, connConfig.Transport.ToString(), connConfig.Address.Host, connConfig.Address.Port, connConfig.AdminPath, connConfig.Address.Host, connConfig.SSLRelayPort)
        {
        }

        /// <summary>
        /// Uses the fixed ADMIN_PROTOCOL_PATH instead of a configured path.
        /// </summary>
        protected AdminProtocolTransaction(IOConfig ioConfig,
                                            string transport,
                                            string obrotroServer,
                                            int obrotroServerTcpPort,
                                            string proxyServer,
                                            int proxyServerTcpPort)
            : base(ioConfig, transport, obrotroServer, obrotroServerTcpPort, ADMIN_PROTOCOL_PATH, proxyServer, proxyServerTcpPort)
        {
        }

        /// <summary>
        /// Built with AdminDtd's major version and the literal 5; called from the base constructor
        /// and again before each retry.
        /// </summary>
        protected override XmlMarshall getProtocolMarshaller()
        {
            return new AdminProtocol.AdminProtocolMarshaller(AdminDtd.currentVersionMajor, 5);
        }
    }
}
