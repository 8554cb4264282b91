/*
 * Sends one subscription action for a named resource and exposes the fields of the server's reply.
 * After the integrated-auth capability check, BuildRequest validates the token, the name and the
 * formatted action. It then assembles the request with credentials from BuildCredentials. One
 * NFuse exchange follows, and ParseResponse copies the reply into the public read-only properties.
 */
using System;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.xml.rt;
using NFuseProtocol;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    public class SubscriptionEventTransaction : NFuseProtocolTransaction
    {
        /// <summary>
        /// These are reply values set only by ParseResponse; they stay null until a TransactImpl
        /// call reaches that point.
        /// </summary>
        public string SubscriptionId { get; private set; }
        public string SubscriptionStatus { get; private set; }
        public string SubscriptionStatusMessage { get; private set; }
        public string WorkflowQuestion { get; private set; }
        public string WorkflowQuestionUrl { get; private set; }

        public SubscriptionEventTransaction(IOConfig ioConfig, MPSService mpsService)
            : base(ioConfig, mpsService){ }

        /// <summary>
        /// These inputs have private getters and are read only by TransactImpl and BuildRequest, so
        /// set them before calling TransactImpl.
        /// </summary>
        public AccessToken AccessToken { private get; set; }
        public string InName { private get; set; }
        public SubscriptionAction SubscriptionAction { private get; set; }
        public string UserQuestionResponse { private get; set; }
        public string Locale { private get; set; }

        public override void TransactImpl()
        {
            // The capability check runs first and receives the token even when it is null; the
            // null test happens later, in BuildRequest.
            CheckIntegratedAuthCapability(this.AccessToken);

            TRequestSubscriptionEvent request = BuildRequest();
            TResponseSubscriptionEvent response = SendAndReceiveSingleNFuseMessage<TRequestSubscriptionEvent, TResponseSubscriptionEvent>(request, AccessToken);
            ParseResponse(response);
        }

        private TRequestSubscriptionEvent BuildRequest()
        {
            // The token and the name are checked before any request object is built.
            if(AccessToken == null){
                throw new InternalException(InternalException.ErrorId_InternalError);}

            if(string.IsNullOrEmpty(InName)){
                throw new InternalException(InternalException.ErrorId_InternalError);}

            // The action value is turned into its protocol string; an action that formats to null
            // or empty is rejected with InternalException.
            SubscriptionActionParser parser = new SubscriptionActionParser();
            String subscriptionAction = parser.Format(SubscriptionAction);

            if (string.IsNullOrEmpty(subscriptionAction))
            {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }

            var request = new TRequestSubscriptionEvent()
                              {
                                  InName = InName,
                                  Locale = Locale,
                                  SubscribeAction = subscriptionAction,
                                  UserQuestionResponse = UserQuestionResponse,
                                  Credentials = BuildCredentials(AccessToken)
                              };

            return request;
        }

        private void ParseResponse(TResponseSubscriptionEvent response)
        {
            // Only ErrorId routes the reply to handleResponseError; the fields below are copied
            // afterwards.
            if (response.ErrorId != null)
            {
                handleResponseError(response);
            }

            SubscriptionId = response.SubscriptionId;
            SubscriptionStatus = response.SubscriptionStatus;
            SubscriptionStatusMessage = response.SubscriptionStatusMessage;
            WorkflowQuestion = response.WorkflowQuestion;
            WorkflowQuestionUrl = response.WorkflowQuestionURL;
        }
    }
}
