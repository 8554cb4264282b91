/*
 * Asks the server to disconnect a user's sessions for one server type and one client type,
 * optionally passing tickets to invalidate. TransactImpl runs the integrated-auth capability check
 * and builds the request from the constructor values and TicketsAndTagsToInvalidate. It then sends
 * a single NFuse message and passes any error reply to handleResponseError. Server type, client
 * type and access token are all required; if one is missing, InternalException is raised before
 * anything is sent.
 */
using System;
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
    public class DisconnectTransaction : NFuseAccessConditionTransaction
    {
        private readonly AccessToken accessToken;
        private readonly String deviceId;
        private readonly String clientName;
        private readonly String clientType;
        private readonly String serverType;

        /// <summary>
        /// This list is optional and is converted by TicketCacheUtilities.ConvertToNFuseTickets.
        /// Set it before TransactImpl, since only BuildRequest can read it.
        /// </summary>
        public List<TicketData> TicketsAndTagsToInvalidate { private get; set; }

        public DisconnectTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken, String deviceId, String clientName, String clientType, String serverType)
            : base(ioConfig, mpsService)
        {
            this.accessToken = accessToken;
            this.deviceId = deviceId;
            this.clientName = clientName;
            this.clientType = clientType;
            this.serverType = serverType;
        }

        public override void TransactImpl()
        {
            CheckIntegratedAuthCapability(this.accessToken);

            TRequestDisconnectUserSessions request = BuildRequest();
            TResponseDisconnectUserSessions response = SendAndReceiveSingleNFuseMessage<TRequestDisconnectUserSessions, TResponseDisconnectUserSessions>(request, accessToken);
            ParseResponse(response);
        }

        private TRequestDisconnectUserSessions BuildRequest()
        {
            var request = new TRequestDisconnectUserSessions();

            // The protocol fields are arrays, so each type is checked for null first and then
            // wrapped as a one-element array.
            if (serverType == null) {throw new InternalException(InternalException.ErrorId_InternalError);}
            request.ServerType = new[] {serverType};
            if (clientType == null) {throw new InternalException(InternalException.ErrorId_InternalError);}
            request.ClientType = new[] {clientType};

            request.DeviceId = deviceId;
            request.ClientName = clientName;
            request.Tickets = TicketCacheUtilities.ConvertToNFuseTickets(TicketsAndTagsToInvalidate);
            request.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions);

            // The token is mandatory here. A null token throws only after the rest of the request
            // has been filled in, and the capability check in TransactImpl has already run by
            // then.
            if (accessToken != null)
            {
                bool bIntegratedAuthModeOn = MPSService.ConnectionConfig.IntegratedAuthentication;
                bool bQueryServiceRequiresSids = QueryServiceRequiresSids(accessToken);
                request.Credentials = AccessTokenConverter.accessTokenToNFuseCredentials(accessToken, bIntegratedAuthModeOn, bQueryServiceRequiresSids);
            }
            else {throw new InternalException(InternalException.ErrorId_InternalError);}

            return request;
        }

        private void ParseResponse(TResponseDisconnectUserSessions response)
        {
            // Either an error id or an MPS error counts as failure. A reply with neither has
            // nothing else to read.
            if (response.ErrorId != null || response.MPSError != null) {
                handleResponseError(response);}

        }

    }


}
