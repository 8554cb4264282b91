using System.Collections.Generic;
using com.obrotro.wing.types;

namespace com.obrotro.wing.config
{
    /// <summary>
    /// Settings that apply to every farm: how the XML services are reached (timeouts, attempts,
    /// socket pooling), what is asked of them and how launches are addressed. The defaults stand
    /// where the configuration names no value.
    /// </summary>
    public sealed class GlobalConfiguration
    {
        public GlobalConfiguration()
        {
            MPSAddressResolutionType = MPSAddressingType.IPv4_PORT;
            TrustClientSuppliedAddresses = true;
            RequestLimitCount = 5;
            NetworkTimeoutMillis = 60000;
            NetworkConnectTimeoutMillis = 10000;
            NumberOfPooledSockets = 20;
            MultiFarmAuthenticationMode = MultiFarmAuthMode.ALL;
            RequestedHighColorIconSizes = new HighColorIcons();
            RequestFullIconDataByPreference = FullIconDataType.NONE;
            ClientTypes = new List<ClientType> { ClientType.ICA_30 };
        }

        public MPSAddressingType MPSAddressResolutionType { get; set; }

        /// <summary>
        /// The secure channel asked of the client, null for none.
        /// </summary>
        public SSLConnectionMode RequestClientSSLMode { get; set; }

        public bool TrustClientSuppliedAddresses { get; set; }

        public bool SocketPooling { get; set; }

        public int NumberOfPooledSockets { get; set; }

        /// <summary>
        /// How often one request is tried on a server before the server counts as failed.
        /// </summary>
        public int RequestLimitCount { get; set; }

        public int NetworkTimeoutMillis { get; set; }

        public int NetworkConnectTimeoutMillis { get; set; }

        public MultiFarmAuthMode MultiFarmAuthenticationMode { get; set; }

        public bool SuppressDuplicateResources { get; set; }

        public bool OverlayAutologonCredsWithTicket { get; set; }

        public bool RequireLaunchReference { get; set; }

        public bool OverrideIcaClientname { get; set; }

        public bool IsNoLoadBias { get; set; }

        public bool ShowDesktopViewer { get; set; }

        public HighColorIcons RequestedHighColorIconSizes { get; set; }

        public FullIconDataType RequestFullIconDataByPreference { get; set; }

        public bool AdvancedRadeRequestValidation { get; set; }

        public List<ClientType> ClientTypes { get; set; }
    }
}
