using com.obrotro.wing.types;

namespace com.obrotro.wing.config
{
    /// <summary>
    /// How one XML service of a farm is reached: its address, the transport (HTTP, HTTPS or SSL
    /// through the relay port) and the paths of the protocol extensions it serves.
    /// </summary>
    public sealed class MPSConnectionConfig
    {
        public const string DefaultPNPath = "/scripts/wpnbr.dll";
        public const string DefaultIntegratedPNPath = "/scripts/CtxIntegrated/wpnbr.dll";
        public const string DefaultAdminPath = "/scripts/ctxadmin/ctxadmin.dll";

        public MPSConnectionConfig(ServiceAddress address, string transport, int sslRelayPort)
        {
            Address = address;
            Transport = transport;
            SSLRelayPort = sslRelayPort;
            PNPath = DefaultPNPath;
            IntegratedPNPath = DefaultIntegratedPNPath;
            AdminPath = DefaultAdminPath;
        }

        public ServiceAddress Address { get; private set; }

        public string Transport { get; private set; }

        public int SSLRelayPort { get; private set; }

        public string PNPath { get; set; }

        public string IntegratedPNPath { get; set; }

        public string AdminPath { get; set; }

        public bool IntegratedAuthentication { get; set; }

        public override string ToString()
        {
            return Transport + "://" + Address;
        }
    }
}
