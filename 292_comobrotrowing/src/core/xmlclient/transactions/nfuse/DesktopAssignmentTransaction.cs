/*
 * Asks the server to assign a desktop by name and stores the assigned host in DesktopHostName.
 * Callers first set the write-only inputs: token, name, display name, client details and cookies.
 * TransactImpl then runs the integrated-auth capability check, builds the request, sends one NFuse
 * message and checks ErrorId. Three specific error ids are passed to handleResponseError with the
 * user identity and the desktop name as extra arguments. Any other error id is passed without
 * them.
 */
using System;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient.transactions.nfuse;
using com.obrotro.wing.core.xmlclient.types;
using NFuseProtocol;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    public class DesktopAssignmentTransaction : NFuseAccessConditionTransaction
    {
        public string DesktopHostName { get; private set; }

        public DesktopAssignmentTransaction(IOConfig ioConfig, MPSService mpsService) : base(ioConfig, mpsService){}

        /// <summary>
        /// These inputs have private getters and are read only inside TransactImpl and
        /// BuildRequest, so whatever the request needs must be set before TransactImpl runs.
        /// </summary>
        public AccessToken AccessToken { private get; set; }
        public string NameToAssign { private get; set; }
        public string DesktopDisplayName { private get; set; }
        public string ClientName { private get; set; }
        public string ClientAddress { private get; set; }
        public string ClientAddressType { private get; set; }
        public util.NameValuePair[] ClientCookies { private get; set; }

        public override void TransactImpl()
        {
            CheckIntegratedAuthCapability(this.AccessToken);

            TRequestDesktopAssignment request = BuildRequest();
            TResponseDesktopAssignment response = SendAndReceiveSingleNFuseMessage<TRequestDesktopAssignment, TResponseDesktopAssignment>(request, AccessToken);

            if(response.ErrorId != null) {
                if (response.ErrorId.Equals("no-available-workstation") ||
                    response.ErrorId.Equals("connection-refused") ||
                    response.ErrorId.Equals("resource-unavailable"))
                {
                    // The display name is preferred for the error arguments. For example, with
                    // DesktopDisplayName null and NameToAssign "Desk1", the arguments are the user
                    // identity and "Desk1".
                    string desktopName = DesktopDisplayName ?? NameToAssign;
                    handleResponseError(response, new string[] { this.AccessToken.UserIdentity, desktopName });
                }
                else {
                    handleResponseError(response);
                }
            }
            DesktopHostName = response.DesktopHostName;
        }

        private TRequestDesktopAssignment BuildRequest()
        {
            var request = new TRequestDesktopAssignment();

            // NameToAssign is the only input BuildRequest insists on; a null name throws
            // InternalException before anything is sent.
            if(NameToAssign == null){
                throw new InternalException(InternalException.ErrorId_InternalError);}

            var name = new TName {AppName = NameToAssign};
            request.Name = name;

            // The client address is sent only when both the address and its type are set; if only
            // one is set, neither is sent.
            if (ClientAddress != null && ClientAddressType != null) {
                var aclientAddress = new TClientAddress {
                    addresstype = ClientAddressType,
                    ClientAddress = ClientAddress
                };
                request.ClientAddress = aclientAddress;
            }
            if (ClientCookies != null){
                request.ClientCookie = CollectionUtils.ConvertArray(ClientCookies, cc => new TClientCookie{name = cc.Name, ClientCookie = cc.Value});}
            if (AccessToken != null)
            {
                // Credentials are added only when a token is present. They are converted using the
                // connection's integrated-authentication setting and whether the query service
                // needs SIDs.
                bool bIntegratedAuthModeOn = MPSService.ConnectionConfig.IntegratedAuthentication;
                bool bQueryServiceRequiresSids = QueryServiceRequiresSids(AccessToken);
                request.Credentials = util.AccessTokenConverter.accessTokenToNFuseCredentials(AccessToken,
                                                                                              bIntegratedAuthModeOn,
                                                                                              bQueryServiceRequiresSids);
            }
            request.ClientName = ClientName;
            request.SessionContext = util.AccessConditionsConverter.accessConditionsToNFuseSessionContext(
                AccessConditions);

            return request;
        }
    }
}
