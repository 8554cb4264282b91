/*
 * Obtains an authentication ticket from the server for a ticket tag, optionally tied to a launch
 * reference, and wraps it with the caller's account in Ticket. TransactImpl runs the
 * integrated-auth capability check, then builds and validates the request. It sends one NFuse
 * message and hands the reply to ParseResponse.
 */
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.core.xmlclient.types;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.wing.util;
using NFuseProtocol;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    public class TicketTransaction : NFuseAccessConditionTransaction
    {
        public TicketTransaction(IOConfig ioConfig, MPSService mpsService)
            : base(ioConfig, mpsService) { }

        public AccessToken AccessToken { private get; set; }
        public string LaunchReference { private get; set; }
        public string TicketTag { private get; set; }
        public string TicketType { private get; set; }
        public int TimeToLive { private get; set; }
        public MPSAuthTicket Ticket { get; private set; }

        public override void TransactImpl()
        {
            CheckIntegratedAuthCapability(this.AccessToken);

            TRequestTicket request = BuildRequest();
            TResponseTicket response = SendAndReceiveSingleNFuseMessage<TRequestTicket, TResponseTicket>(request, AccessToken);
            ParseResponse(response);
        }

        private TRequestTicket BuildRequest()
        {
            var request = new TRequestTicket();
            // Credentials come only from the token; without a token they stay null and the next
            // check throws.
            if (AccessToken != null)
            {
                bool bIntegratedAuthModeOn = MPSService.ConnectionConfig.IntegratedAuthentication;
                bool bQueryServiceRequiresSids = QueryServiceRequiresSids(AccessToken);
                request.Credentials = AccessTokenConverter.accessTokenToNFuseCredentials(AccessToken, bIntegratedAuthModeOn, bQueryServiceRequiresSids);
            }

            // The converted credentials must carry either a password or a LinkAuthenticated value;
            // credentials with neither are rejected before sending.
            if (request.Credentials == null || (request.Credentials.Password == null && request.Credentials.LinkAuthenticated == null)) {
                throw new InternalException(InternalException.ErrorId_InternalError);}

            var tt = new TTicketType {TicketType = TicketType};
            request.TicketType = tt;
            // A null or empty tag raises InternalException with ErrorId_NoTicketTag.
            if(string.IsNullOrEmpty(TicketTag)){
               throw new InternalException(InternalException.ErrorId_NoTicketTag);}
            request.TicketTag = TicketTag;
            // TimeToLive is copied as is, including 0.
            request.TimetoLive = TimeToLive;
            request.LaunchRef = LaunchReference;
            request.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(
                AccessConditions);

            return request;
        }


        private void ParseResponse(TResponseTicket ticketResponse)
        {
            if (ticketResponse.ErrorId != null || ticketResponse.MPSError != null) {
                handleResponseError(ticketResponse);}

            // AccessToken cannot be null here, because BuildRequest throws when there are no
            // credentials. A token with no account identity falls back to a "Client"/"Anonymous"
            // identity.
            AccountIdentity account = AccessToken.AccountIdentity ?? new AccountIdentity("Client", "Anonymous", null);
            Ticket = new MPSAuthTicket(ticketResponse.Ticket, account);
        }
    }
}
