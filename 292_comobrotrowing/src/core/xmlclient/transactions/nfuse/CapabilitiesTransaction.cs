/*
 * Asks the server for its capability list with a single NFuse request and reply, and exposes the
 * recognized entries in Capabilities. TransactImpl sends an empty request with the supplied access
 * token and passes the reply to ParseResponse, which replaces the list.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using NFuseProtocol;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    public class CapabilitiesTransaction : NFuseProtocolTransaction
    {
        private readonly AccessToken accessToken;

        public CapabilitiesTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken)
            : base(ioConfig, mpsService)
        {
            this.accessToken = accessToken;
            Capabilities = new List<MPSServiceCapabilityType>();
        }

        /// <summary>
        /// The constructor creates this list empty, so callers see an empty list rather than null
        /// when the reply has no capability ids.
        /// </summary>
        public List<MPSServiceCapabilityType> Capabilities { get; private set; }

        public override void TransactImpl()
        {
            TRequestCapabilities request = new TRequestCapabilities();
            TResponseCapabilities response = SendAndReceiveSingleNFuseMessage<TRequestCapabilities, TResponseCapabilities>(request, accessToken);
            ParseResponse(response);
        }

        private void ParseResponse(TResponseCapabilities response)
        {
            if (response.CapabilityId != null)
            {
                // Null entries are dropped, and so are ids for which
                // MPSServiceCapabilityType.Parse returns null.
                Capabilities =
                    response.CapabilityId.Where(cap => (cap != null))
                            .Select(cap => MPSServiceCapabilityType.Parse(cap.CapabilityId))
                            .Where(cap => cap != null)
                            .ToList();
            }
        }
    }
}
