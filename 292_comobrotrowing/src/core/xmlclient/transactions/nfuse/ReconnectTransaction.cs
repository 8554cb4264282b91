/*
 * Fetches the user's reconnectable sessions from the server and collects them as App entries in
 * ReconnectAppData. The constructor decides once whether active sessions may be preserved, based
 * on whether the service lists EXTENDED_WORKSPACE_CONTROL. BuildRequest turns that decision and
 * bWithActiveSessions into the session types it requests. One request can bring back several
 * replies; TransactImpl parses each in order and appends apps from all of them. A
 * "workspace-reconnect-incomplete" error is tolerated: its apps are still kept and
 * WorkspaceControlPartialFailure is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using NFuseProtocol;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.util;


namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    public class ReconnectTransaction : NFuseAccessConditionTransaction
    {
        private readonly AccessToken accessToken;
        private readonly string deviceId;
        private readonly string clientName;
        private readonly string clientType;
        private readonly string serverType;
        private readonly bool bWithActiveSessions;
        private readonly bool bPreserveActiveSessions;
        /// <summary>
        /// These are the session type strings placed in the request's SessionType array.
        /// </summary>
        private const string sessionTypeActive = "active";
        private const string sessionTypeDisconnected = "disconnected";
        private const string sessionTypeActivePreserve = "active-preserve";


        /// <summary>
        /// The constructor creates this list empty and code only appends to it. It therefore
        /// accumulates across every reply and across repeated TransactImpl calls.
        /// </summary>
        public List<types.App> ReconnectAppData { get; private set; }
        public bool WorkspaceControlPartialFailure { get; private set; }

        public ReconnectTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken, String deviceId, String clientName, String clientType, String serverType, bool bWithActiveSessions) : base(ioConfig, mpsService)
        {
            this.accessToken = accessToken;
            this.deviceId = deviceId;
            this.clientName = clientName;
            this.clientType = clientType;
            this.serverType = serverType;
            this.bWithActiveSessions = bWithActiveSessions;
            // The capability is read once here, so later changes to MPSService.Capabilities do not
            // change this instance's choice.
            if (MPSService.Capabilities.Contains(MPSServiceCapabilityType.EXTENDED_WORKSPACE_CONTROL))
            {
                bPreserveActiveSessions = true;
            }
            else 
            {
                bPreserveActiveSessions = false;
            }
            ReconnectAppData = new List<types.App>();
        }
        public override void TransactImpl()
        {
            CheckIntegratedAuthCapability(this.accessToken);

            TRequestReconnectSessionData request = BuildRequest();
            
            List<TResponseReconnectSessionData> responses = SendAndReceiveMultipleNFuseMessages<TRequestReconnectSessionData, TResponseReconnectSessionData>(request, accessToken);

            foreach (TResponseReconnectSessionData response in responses)
            {
                ParseResponse(response);
            }
        }

        private TRequestReconnectSessionData BuildRequest()
        {
            var request = new TRequestReconnectSessionData();

            if (serverType == null)
            {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
            request.ServerType = new[]{ serverType };

            if (clientType == null)
            {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
            request.ClientType = new[]{ clientType };            

            request.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions);

            request.DeviceId = deviceId;
            request.ClientName = clientName;
            // Three cases are possible. Without active sessions, only "disconnected" is requested.
            // With active sessions and the capability, "active-preserve" and "disconnected" are
            // requested. With active sessions but no capability, "active" and "disconnected" are
            // requested.
            request.SessionType = bWithActiveSessions
                                      ? bPreserveActiveSessions ? new []{sessionTypeActivePreserve, sessionTypeDisconnected} 
                                      : new []{sessionTypeActive, sessionTypeDisconnected} 
                                      : new []{sessionTypeDisconnected};
            // A token is required; a null token throws InternalException, after the capability
            // check in TransactImpl has already run.
            if (accessToken != null)
            {
                bool bIntegratedAuthModeOn = MPSService.ConnectionConfig.IntegratedAuthentication;
                bool bQueryServiceRequiresSids = QueryServiceRequiresSids(accessToken);
                request.Credentials = AccessTokenConverter.accessTokenToNFuseCredentials(accessToken, bIntegratedAuthModeOn, bQueryServiceRequiresSids);
            } else {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }

            return request;
        }

        private void ParseResponse(TResponseReconnectSessionData response)
        {
            if (response.ErrorId != null || response.MPSError != null)
            {
                // The incomplete-reconnect error id is exempt so that its partial results are
                // still collected below. Any other error id, or an MPS error, goes to
                // handleResponseError.
                if (!Strings.EqualsIgnoreCase(response.ErrorId, "workspace-reconnect-incomplete")) {
                    handleResponseError(response);
                }
            }
            if (response.AppDataSet != null)
            {
                // Null sets, sets with no list and non-session entries are skipped. Each remaining
                // entry becomes an App that uses InName for both name arguments.
                foreach (TAppData appData in response.AppDataSet.Where(IsNonEmptyAppDataSet).SelectMany(appDataSet => appDataSet.AppDataList).Where(IsSessionAppData))
                {
                    types.App app = new types.App(appData.InName, appData.InName, appData.HostId.HostId, appData.HostId.type, appData.SessionId, appData.ServerType);
                    ReconnectAppData.Add(app);
                }
                // The partial-failure flag is set only when the reply also carries an AppDataSet.
                if (Strings.EqualsIgnoreCase("workspace-reconnect-incomplete", response.ErrorId))
                {
                    WorkspaceControlPartialFailure = true;
                }
            }
        }

        /// <summary>
        /// Keeps non-null entries whose type matches "session" through Strings.EqualsIgnoreCase.
        /// </summary>
        private static bool IsSessionAppData(TAppData appData)
        {
            return appData != null && Strings.EqualsIgnoreCase(appData.type, "session");
        }

        private static bool IsNonEmptyAppDataSet(TAppDataSet appDataSet)
        {
            return appDataSet != null && appDataSet.AppDataList != null;
        }
    }
}
