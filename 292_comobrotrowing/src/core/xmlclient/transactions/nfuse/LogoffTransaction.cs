/*
 * Asks the server to log off a user's sessions for one server type and one client type, optionally
 * with tickets to invalidate. TransactImpl runs the integrated-auth capability check, then
 * BuildRequest using the constructor values plus TicketsAndTagsToInvalidate. One NFuse send and
 * receive follows, then ParseResponse. Server type, client type and access token are mandatory,
 * and missing values raise InternalException before sending.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using NFuseProtocol;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    public class LogoffTransaction : NFuseAccessConditionTransaction
    {
        private readonly AccessToken accessToken;
        private readonly string clientName;
        private readonly string clientType;
        private readonly string deviceId;
        private readonly string serverType;

        public LogoffTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken, string deviceId,
                                 string clientName, string clientType, string serverType) : base(ioConfig, mpsService)
        {
            this.accessToken = accessToken;
            this.deviceId = deviceId;
            this.clientName = clientName;
            this.clientType = clientType;
            this.serverType = serverType;
        }

        /// <summary>
        /// This list is optional. Assign it before TransactImpl, because its getter is private and
        /// only BuildRequest reads it.
        /// </summary>
        public List<TicketData> TicketsAndTagsToInvalidate { private get; set; }

        public override void TransactImpl()
        {
            CheckIntegratedAuthCapability(this.accessToken);

            TRequestLogoffUserSessions request = BuildRequest();
            TResponseLogoffUserSessions response = SendAndReceiveSingleNFuseMessage<TRequestLogoffUserSessions, TResponseLogoffUserSessions>(request, accessToken);
            ParseResponse(response);
        }

        private TRequestLogoffUserSessions BuildRequest()
        {
            var request = new TRequestLogoffUserSessions();

            // The protocol fields are arrays, so each required type is wrapped as a single element
            // after null types are rejected.
            if (serverType == null) {throw new InternalException(InternalException.ErrorId_InternalError);}
            request.ServerType = new[] {serverType};
            if (clientType == null) {throw new InternalException(InternalException.ErrorId_InternalError);}
            request.ClientType = new[] {clientType};

            request.Tickets = TicketCacheUtilities.ConvertToNFuseTickets(TicketsAndTagsToInvalidate);
            request.DeviceId = deviceId;
            request.ClientName = clientName;
            request.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions);

            // Credentials are mandatory, so a null token throws. Otherwise the token is converted
            // using the integrated-auth setting and the SID requirement from
            // QueryServiceRequiresSids.
            if (accessToken != null)
            {
                bool bIntegratedAuthModeOn = MPSService.ConnectionConfig.IntegratedAuthentication;
                bool bQueryServiceRequiresSids = QueryServiceRequiresSids(accessToken);
                request.Credentials = AccessTokenConverter.accessTokenToNFuseCredentials(accessToken, bIntegratedAuthModeOn, bQueryServiceRequiresSids);
            }
            else {throw new InternalException(InternalException.ErrorId_InternalError);}

            return request;
        }

        private void ParseResponse(TResponseLogoffUserSessions response)
        {
            // An error id or an MPS error sends the reply to handleResponseError; otherwise there
            // is no payload to read.
            if (response.ErrorId != null || response.MPSError != null) {
                handleResponseError(response);}
        }
    }
}
