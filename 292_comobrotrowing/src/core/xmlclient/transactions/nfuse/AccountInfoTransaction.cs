/*
 * Looks up a list of accounts, each given as one identifier of a stated type, and returns for each
 * its SID, SAM name and UPN. The request lists the accounts in the order the sequence yields them.
 * The response must hold exactly one entry per account, and entries are matched to accounts by
 * position, not by content. Accounts that resolve go into FullAccountInfoMap, keyed by the
 * original AccountInformation. Accounts whose entry carries an error are recorded in
 * LookupFailures instead. An error on the whole response goes through handleResponseError before
 * any per-account work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.transactions.nfuse;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
	/// <remarks>
    /// This class represents a transaction to resolve a list of accounts
    /// </remarks>
    /// 
	public class AccountInfoTransaction : NFuseProtocolTransaction
	{
        /// <summary>
        /// This sequence is walked three times: to build the request, to count it, and to pair it
        /// with the response. It must therefore yield the same items in the same order each time,
        /// or the accounts and the response entries will be paired wrongly.
        /// </summary>
        private readonly IEnumerable<AccountInformation> accountInfos;
        private readonly AccessToken accessToken;

		public AccountInfoTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken, IEnumerable<AccountInformation> accountInfos) : base(ioConfig, mpsService)
		{
            if (accountInfos == null)
            {
                throw new ArgumentException("account information collection cannot be null!");
            }
            this.accessToken = accessToken;
            this.accountInfos = accountInfos;
            // Both collections start empty, so a caller that reads them before TransactImpl gets
            // empty collections rather than null.
            FullAccountInfoMap = new Dictionary<AccountInformation, FullAccountInfo>();
            LookupFailures = new List<Object[]>();
		}

        /// <summary>
        /// Each entry has five elements: MPS error type (or ""), MPS error value (or ""), the
        /// account name, the account type text, and null.
        /// </summary>
        public List<Object[]> LookupFailures { get; private set; }

        /// <summary>
        /// Replaced with a new dictionary on every run rather than added to.
        /// </summary>
        public Dictionary<AccountInformation, FullAccountInfo> FullAccountInfoMap { get; private set; }

        private void VerifyResponseCorrect(NFuseProtocol.TResponseAccountInfo response)
        {
            // A top-level error id, or a missing AccountInfo array, is handed to the shared error
            // handling. FetchAccountInfosFromResponse reads the array without checking it again.
            if ((response.ErrorId != null) || (response.AccountInfo == null))
            {
                this.handleResponseError(response);
            }
        }

        public override void TransactImpl()
        {
            // Clearing here, together with the map being replaced in ParseResponse, stops a second
            // run from mixing in results from the first.
            LookupFailures.Clear();
            NFuseProtocol.TRequestAccountInfo request = BuildRequest();
            NFuseProtocol.TResponseAccountInfo response = this.SendAndReceiveSingleNFuseMessage<NFuseProtocol.TRequestAccountInfo, NFuseProtocol.TResponseAccountInfo>(request, this.accessToken);
            this.ParseResponse(response);
        }


        private NFuseProtocol.TRequestAccountInfo BuildRequest()
        {
            // Each account becomes one identifier element carrying its type text and name. The
            // order of the accounts is kept, which the positional matching in
            // FetchAccountInfosFromResponse depends on.
            var accountInfoIDs = CollectionUtils.ConvertArray(accountInfos, accInfo => new NFuseProtocol.TID
                                                                     {
                                                                         type = accInfo.Type.ToString(), 
                                                                         ID = accInfo.Name
                                                                     });
            NFuseProtocol.TRequestAccountInfo request = new NFuseProtocol.TRequestAccountInfo
                                                            {
                                                                ID = accountInfoIDs
                                                            };

            return request;
        }

        private void ParseResponse(NFuseProtocol.TResponseAccountInfo response)
        {
            VerifyResponseCorrect(response);
            FullAccountInfoMap = FetchAccountInfosFromResponse(response);
        }

        private void StoreLookupError(NFuseProtocol.TAccountInfo responseAccInfo, AccountInformation accInfo)
        {
            // Empty strings stand in for the MPS fields when the entry failed only with an error
            // id, so consumers always see strings in the first two slots.
            LookupFailures.Add(new object[] { (responseAccInfo.MPSError == null ? "" : responseAccInfo.MPSError.type),
                                                              (responseAccInfo.MPSError == null ? "" : responseAccInfo.MPSError.MPSError), 
                                                              accInfo.Name, 
                                                              accInfo.Type.ToString(),
                                                              null });
        }

        private Dictionary<AccountInformation, FullAccountInfo> FetchAccountInfosFromResponse(NFuseProtocol.TResponseAccountInfo response)
        {
            var fullAccountInfoMap = new Dictionary<AccountInformation, FullAccountInfo>();
            // A count mismatch rejects the whole response. For example, three accounts requested
            // and two entries returned throws, and no partial map is kept.
            if (accountInfos.Count() != response.AccountInfo.Length)
            {
                throw new WireException(WireException.ErrorId_BadCharlotteSyntax);
            }

            int rindex = 0;
            foreach (var accInfo in accountInfos)
            {
                // rindex moves forward once per account, keeping the response entry and the
                // requested account in step.
                var responseAccInfo = response.AccountInfo[rindex++];
                // An entry is a failure if it has either an error id or an MPS error. Failed
                // accounts are left out of the map, so callers must check LookupFailures for them.
                if ((responseAccInfo.ErrorId != null) || (responseAccInfo.MPSError != null))
                {
                    StoreLookupError(responseAccInfo, accInfo);
                    continue;
                }
                // Assigning through the indexer means a duplicate account key overwrites the
                // earlier result instead of throwing.
                fullAccountInfoMap[accInfo] = GetFullAccountInfo(responseAccInfo); 
            }

            return fullAccountInfoMap;
        }

        private static FullAccountInfo GetFullAccountInfo(NFuseProtocol.TAccountInfo responseAccInfo)
        {
            String sid = null;
            String samName = null;
            String upn = null;

            // Identifiers of unrecognised types are skipped. Missing types stay null, and if a
            // type repeats, the last value wins.
            foreach (NFuseProtocol.TID idElement in responseAccInfo.ID)
            {
                if (idElement.type.Equals(AccountInfoType.SID.ToString()))
                {
                    sid = idElement.ID;
                }
                else if (idElement.type.Equals(AccountInfoType.SAM.ToString()))
                {
                    samName = idElement.ID;
                }
                else if (idElement.type.Equals(AccountInfoType.UPN.ToString()))
                {
                    upn = idElement.ID;
                }
            }

            FullAccountInfo fullAccInfo = new FullAccountInfo(sid, samName, upn);
            return fullAccInfo;
        }
	}
}
