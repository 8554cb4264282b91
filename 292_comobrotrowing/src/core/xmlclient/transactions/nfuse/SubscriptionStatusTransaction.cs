/*
 * Queries subscription status for a resource name or subscription id and collects one
 * SubscriptionState for each named entry in the reply. TransactImpl runs the integrated-auth
 * capability check and builds the request directly from the write-only inputs without validating
 * them. It then sends one NFuse message and parses the status list.
 */
using System;
using System.Collections.Generic;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.xml.rt;
using NFuseProtocol;
using TStatus = NFuseProtocol.TStatus;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    /// <summary>
    /// Holds one status entry: resource name, status and status message, copied from the reply and
    /// not changeable afterwards.
    /// </summary>
    public class SubscriptionState
    {
        public SubscriptionState(string inName, string status, string statusMessage)
        {
            this.InName = inName;
            this.Status = status;
            this.StatusMessage = statusMessage;
        }
        public string InName { get; private set; }
        public string Status { get; private set; }
        public string StatusMessage { get; private set; }
    }

    public class SubscriptionStatusTransaction : NFuseProtocolTransaction
    {
        public SubscriptionStatusTransaction(IOConfig ioConfig,  MPSService mpsService)
            : base(ioConfig, mpsService)
        {
            // Created once here; ParseResponse only appends, so a second TransactImpl on the same
            // instance adds to the earlier results.
            SubscriptionStates = new List<SubscriptionState>();
        }

        public AccessToken AccessToken { private get; set; }
        public string InName { private get; set; }
        public string SubscriptionId { private get; set; }
        public string Locale { private get; set; }
        public List<SubscriptionState> SubscriptionStates { get; private set; }

        public override void TransactImpl()
        {
            CheckIntegratedAuthCapability(this.AccessToken);

            TRequestSubscriptionStatus request = BuildRequest();
            TResponseSubscriptionStatus response = SendAndReceiveSingleNFuseMessage<TRequestSubscriptionStatus, TResponseSubscriptionStatus>(request, AccessToken);
            ParseResponse(response);
        }

        private TRequestSubscriptionStatus BuildRequest()
        {
            // No input is checked here. A null InName, SubscriptionId or Locale passes through as
            // is, and the credentials come from BuildCredentials.
            var request = new TRequestSubscriptionStatus()
            {
                InName = this.InName,
                SubscriptionId = this.SubscriptionId,
                Credentials = BuildCredentials(AccessToken),
                Locale = this.Locale
            };

            return request;
        }

        private void ParseResponse(TResponseSubscriptionStatus response)
        {
            // Only ErrorId sends the reply to handleResponseError before the status list is read.
            if (response.ErrorId != null)
            {
                handleResponseError(response);
            }

            if (response.Status != null)
            {
                string inName;
                foreach (TStatus s in response.Status)
                {
                    inName = s.InName;
                    // Entries with a null or empty InName are skipped. For example, a reply with
                    // three statuses where one has no name yields two states.
                    if (!String.IsNullOrEmpty(inName))
                    {
                        SubscriptionStates.Add(new SubscriptionState(inName, s.SubscriptionStatus, s.SubscriptionStatusMessage));
                    }
                }
            }
        }
    }
}
