/*
 * Requests a launch reference for an existing ticket tag and stores the returned value in
 * LaunchReference. Callers set the write-only inputs, then TransactImpl builds the request and
 * sends one NFuse message. It passes any error reply to handleResponseError and then reads
 * LaunchRef. The credentials depend on LaunchType. "ICA", in any case, uses the usual
 * token-to-NFuse credential conversion. Any other type uses a user name and domain taken from the
 * token's Rade account identity.
 */
using System;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using NFuseProtocol;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.util;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    public class LaunchReferenceTransaction : NFuseAccessConditionTransaction
    {
        public string LaunchReference { get; private set; }

        public LaunchReferenceTransaction(IOConfig ioConfig, MPSService mpsService)
            : base(ioConfig, mpsService) { }

        public AccessToken AccessToken { private get; set; }
        public string DeviceIdentifier { private get; set; }
        public string LaunchType { private get; set; }
        public string TicketTag { private get; set; }
        public int TimeToLive { private get; set; }
        public string SessionSharingKey { private get; set; }

        public override void TransactImpl()
        {
            TRequestLaunchRef request = BuildRequest();
            TResponseLaunchRef response = SendAndReceiveSingleNFuseMessage<TRequestLaunchRef, TResponseLaunchRef>(request, AccessToken);
            ParseResponse(response);
        }

        private void ParseResponse(TResponseLaunchRef response)
        {
            if (response.ErrorId != null || response.MPSError != null) {
                handleResponseError(response);}
            
            LaunchReference = response.LaunchRef;
        }

        private TRequestLaunchRef BuildRequest()
        {
            var request = new TRequestLaunchRef();

            // A ticket tag is required; a null or empty tag raises InternalException with
            // ErrorId_NoTicketTag.
            if (!String.IsNullOrEmpty(TicketTag))
            {
                request.TicketTag = TicketTag;
            }
            else
            {
                throw new InternalException(InternalException.ErrorId_NoTicketTag);
            }

            request.LaunchRefType = LaunchType;
            request.DeviceId = DeviceIdentifier;
            request.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions);
            request.SessionSharingKey = SessionSharingKey;

            // A TimeToLive of 0, the int default, is treated as unset. For example, 300 is copied
            // into TimetoLive, but 0 leaves the request field untouched.
            if (TimeToLive != 0) {
                request.TimetoLive = TimeToLive;}

            // Without a token, no credentials are attached at all.
            if (AccessToken != null) {
                request.Credentials = Strings.EqualsIgnoreCase("ICA", LaunchType) ? MakeIcaCredentialsReference(AccessToken) : makeRadeCredentialsReference();}

            return request;
        }

        /// <summary>
        /// Always throws WireException with ErrorId_NFuseServerLowerVersion; the version arguments
        /// are never read.
        /// </summary>
        public void ProtocolFallBack(int versionMajor, int versionMinor)
        {
            throw new WireException(WireException.ErrorId_NFuseServerLowerVersion);
        }

        private TCredentials makeRadeCredentialsReference()
        {
            TCredentials credentials = null;
            // An AllUserToken only logs a warning and yields null credentials; the request still
            // goes out.
            if (AccessToken is AllUserToken) {
                WingTraceHelper.Tracer.WriteWarning("accessToken is AllUserToken - This should possibly be an error case, not yet known");
                credentials = null;
            } else {
                AccountIdentity radeAccountIdentity = AccessTokenConverter.getRadeAccountIdentity(AccessToken);
                // Credentials are built only when a Rade account identity exists. The account
                // becomes the user name, and the authority and its type become the domain;
                // otherwise null is returned.
                if (radeAccountIdentity != null) {
                    credentials = new TCredentials {
                        UserName = radeAccountIdentity.getAccount(),
                        Domain = new TDomain {Domain = radeAccountIdentity.getAuthority(), type = radeAccountIdentity.getAuthorityType()}
                    };
                }
            }
            return credentials;
        }

        private TCredentials MakeIcaCredentialsReference(AccessToken token)
        {
            // The conversion is called with a fourth argument of false, which the other request
            // builders in this namespace do not pass.
            bool bIntegratedAuthModeOn = MPSService.ConnectionConfig.IntegratedAuthentication;
            bool bQueryServiceRequiresSids = QueryServiceRequiresSids(AccessToken);
            TCredentials credentials = AccessTokenConverter.accessTokenToNFuseCredentials(token, bIntegratedAuthModeOn, bQueryServiceRequiresSids, false);

            return credentials;
        }
    }
}
