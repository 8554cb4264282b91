using System;
using System.Collections.Generic;
using com.obrotro.wing.core.xmlclient.transactions;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using NFuseProtocol;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using com.obrotro.wing.core.mpssource;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
	/// <summary>
	/// Get information about the user's identity and groups. 
	/// Return AccountInfo describe the user and groups's ID: SID, SAM and UPN.
	/// </summary> 
	public abstract class UserGroupsTransaction : NFuseProtocolTransaction
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// 
		/// <param name="ioConfig">The transactions' IO configuration object.</param>
		/// <param name="mpsService">The MPS service.</param>
		
		protected
		UserGroupsTransaction (
			IOConfig						ioConfig,
			MPSService			            mpsService) : base(ioConfig,mpsService)
		{
			
			// The group SID list must exist before fetchUserIdentityInformation appends to it, so
			// both constructors create it.
			initializeProperties();
		}

		/// <summary>
		/// Alternative constructor.
		/// </summary>
		/// 
		/// <param name="ioConfig">The transactions' IO configuration object.</param>
		/// <param name="transport">The transport.</param>
		/// <param name="obrotroServer">The Obrotro server.</param>
		/// <param name="obrotroServerTcpPort">The Obrotro server TCP port.</param>
		/// <param name="proxyServer">The proxy server use to talk to Obrotro server via TCP/IP+HTTP.</param>
		/// <param name="proxyServerTcpPort">The proxy server's service port.</param>
		
		protected 
		UserGroupsTransaction (     
			IOConfig    ioConfig,
            String      transport,
			String		obrotroServer,
			int			obrotroServerTcpPort,
			String		proxyServer,
			int			proxyServerTcpPort) : base(ioConfig, transport, obrotroServer, obrotroServerTcpPort, proxyServer, proxyServerTcpPort)
		{
			
			// Same as the other constructor: without this list, parsing group SIDs would fail on a
			// null reference.
			initializeProperties();
		}

		/// <summary>
		/// Initialize UserGroupsTransaction members
		/// </summary>
		private void
		initializeProperties ()
		{
			
			// A new empty list per instance; an identity with no group SIDs leaves it empty rather
			// than null.
			this.UserGroupSIDs  = new List<string>();
		}


		/// <summary>
		/// Datatype information to be returned: UPN, SAM or SID
		/// </summary>
		public string
		DesiredInfo	{ protected get; set; }

		/// <summary>
		/// UserNameSAM does not display nt domain and user separtor ('\'),
		/// (for example: "domain\user" vs. "user")
		/// </summary>
		public string
		UserNameSAM { get; protected set; }

		/// <summary>
		/// UserNameUPN
		/// </summary>
		public string UserNameUPN { get; protected set; }

		/// <summary>
		/// USerSID
		/// get/set for UserSID
		/// </summary>
		public String
		UserSID	{ get; protected set; }

		/// <summary>
		/// User group SIDs.
		/// </summary>
		public List<String>
		UserGroupSIDs { get; protected set; }
		
		
		/// <summary>
		/// Parses the returned IDs, which must come in the order SAM, optional UPN, SID, then zero
		/// or more group SIDs. Any other layout throws WireException. For example [SAM, UPN, SID,
		/// G1, G2] sets UPN and gives two group SIDs, and [SAM, SID] sets no UPN and gives none.
		/// </summary>
		protected void 
		fetchUserIdentityInformation (TID[] respIDs)
		{
			// At least two entries are needed, because index 1 is read below to check for a UPN.
			if (respIDs == null || respIDs.Length < 2)
			{
				throw new WireException (WireException.ErrorId_BadCharlotteSyntax);
			}

			Predicate<TID> isSid =
			delegate(TID responseId)
			{
				return String.Equals(responseId.type, AccountInfoType.SID.Type);
			};
			
			Predicate<TID> isSam =
			delegate(TID responseId)
			{
				return String.Equals(responseId.type, AccountInfoType.SAM.Type);
			};
			
			Predicate<TID> isUpn =
			delegate(TID responseId)
			{
				return String.Equals(responseId.type, AccountInfoType.UPN.Type);
			};
			
			// expected order: SAM, optional UPN, SID, then User Group SIDs

			if (!isSam(respIDs[0]))
			{
				// not handling other types now
				throw new WireException (WireException.ErrorId_BadCharlotteSyntax);
			}
			this.UserNameSAM = respIDs[0].ID;

			// i is the index where the user SID is expected: 2 when a UPN is present, otherwise 1.
			int i;
			if (isUpn(respIDs[1]))
			{
				this.UserNameUPN= respIDs[1].ID;
				i = 2;
			}
			else
			{
				i = 1;
			}
            
			// The length check comes first, so [SAM, UPN] with no SID throws WireException rather
			// than reading past the end.
			if ((respIDs.Length <= i) || !(isSid(respIDs[i])))
			{
				// not handling other types now
				throw new WireException (WireException.ErrorId_BadCharlotteSyntax);
			}

			this.UserSID = respIDs[i].ID;

			// Every entry after the user SID must also be a SID. A single entry of another type
			// rejects the whole response, not just that entry.
			for (int j = i + 1; j < respIDs.Length; ++j)
			{
				if (!isSid(respIDs[j]))
				{
					throw new WireException (WireException.ErrorId_BadCharlotteSyntax);
				}
				// Entries are added to the existing list, so parsing twice on one instance would
				// keep the first set and add the second.
				this.UserGroupSIDs.Add(respIDs[j].ID);
			}
		}
		
	}
	
	/// <summary>
	/// Looks up the user's SAM, UPN, SID and group SIDs. DesiredInfo must be "user-identity" before
	/// the transaction runs.
	/// </summary>
	public class UserIdentityTransaction : UserGroupsTransaction
	{
		private readonly SIDBasedToken accessToken;
		
		public
		UserIdentityTransaction (
			IOConfig					    ioConfig, 
			AccessToken						accessToken,
			MPSService		                mpsService) : base(ioConfig,mpsService)
		{
			// The cast throws InvalidCastException here, at construction, when the token is not a
			// SIDBasedToken. A null token passes the cast and is rejected later in BuildRequest.
			this.accessToken	= (SIDBasedToken) accessToken;
		}

		/// <summary>
		/// Sends the command to discover the User Identity and checks whether it has been executed without any error.
		/// </summary>
		public override void 
		TransactImpl ()
		{
			TRequestUserInfo request = BuildRequest ();
            TResponseUserInfo response = this.SendAndReceiveSingleNFuseMessage<TRequestUserInfo, TResponseUserInfo>(request, accessToken);
			ParseResponse(response, request);
		}

		private TRequestUserInfo
		BuildRequest ()
		{
			TRequestUserInfo	res	= new TRequestUserInfo();

			if (this.accessToken == null)
			{
				throw new InternalException (InternalException.ErrorId_InternalError);
			}
			// Only "user-identity" is accepted. Any other value, or null, stops the request before
			// anything is sent.
			if (!"user-identity".Equals(DesiredInfo))
			{
				throw new System.InvalidOperationException("desiredInfo not set on UserIdentity transaction");
			}
            bool useCurrentCredentials = this.MPSService.ConnectionConfig.IntegratedAuthentication;
		    bool requiresSids = QueryServiceRequiresSids(accessToken);
			res.Credentials = AccessTokenConverter.accessTokenToNFuseCredentials(this.accessToken, useCurrentCredentials, requiresSids);
			res.DesiredInfo = this.DesiredInfo;
			
			return res;
		}

		private void 
		ParseResponse (TResponseUserInfo response,
					   TRequestUserInfo request)
		{

			// handleResponseError is called for protocol or server errors; if it returns, the
			// user-level checks below still run.
			if (response.ErrorId != null || response.MPSError != null)
			{
				this.handleResponseError (response);
			}
			if (response.UserIdentityInfo == null ||
				response.UserIdentityInfo.ErrorId != null ||
				response.UserIdentityInfo.MPSError != null)
			{
				// A missing identity block, or one carrying its own error, is reported as
				// UserNotFound with the user name from the request.
				throw new TransactionStatusException ("UserNotFound", new string[] { request.Credentials.UserName });
			}

			fetchUserIdentityInformation(response.UserIdentityInfo.ID);
		}
	}

	/// <summary>
	/// Validates credentials and reads the password expiry warning. When DesiredInfo is
	/// "user-identity" it also fills in the identity fields.
	/// </summary>
	public class ValidateCredentialsTransaction : UserGroupsTransaction
	{
		private readonly AccessToken accessToken;

		public
		ValidateCredentialsTransaction (
			IOConfig				ioConfig,
			AccessToken			    accessToken, 
		    MPSService              mpsService) : base(ioConfig,mpsService)
		{
			this.accessToken	= accessToken;
		}
			
		/// <summary>
		/// Gets if we should show the password about to expiry.
		/// </summary>
		public bool 
		ShowPasswordExpiryWarning 
		{ get; private set; }

		/// <summary>
		/// Gets the number of days left until password will expire.
		/// </summary>
		public int 
		DaysUntilPasswordExpiry
		{ get; private set; }

		/// <summary>
		/// Sends the command to validate current credentials and checks whether it has
		/// been executed without any error.
		/// </summary>
		public override void 
		TransactImpl ()
		{
			TRequestValidateCredentials request = BuildRequest ();
            TResponseValidateCredentials response = this.SendAndReceiveSingleNFuseMessage<TRequestValidateCredentials, TResponseValidateCredentials>(request, accessToken);
			ParseResponse(response);
		}

		private TRequestValidateCredentials 
		BuildRequest ()
		{
			if (this.accessToken == null)
			{
				throw new InternalException (InternalException.ErrorId_InternalError);
			}
			TRequestValidateCredentials
				res	= new TRequestValidateCredentials ();
		
			res.Credentials	= AccessTokenConverter.accessTokenToNFuseCredentials(this.accessToken);
			res.DesiredInfo	= DesiredInfo;
			
			return res;
		}

		private void 
		ParseResponse (TResponseValidateCredentials response)
		{

			if (response.ErrorId != null || response.MPSError != null)
			{
				this.handleResponseError (response);
			}

			// The expiry fields are copied from every response that gets this far, whatever
			// DesiredInfo is set to.
			ShowPasswordExpiryWarning = response.ShowPasswordExpiryWarning;
			DaysUntilPasswordExpiry = response.DaysUntilPasswordExpiry;

            if ("user-identity".Equals(DesiredInfo))
			{
			    // This dereferences UserIdentityInfo without a null check, so a response that
			    // lacks the block throws NullReferenceException here.
			    fetchUserIdentityInformation(response.UserIdentityInfo.ID);
			}

		}
	}
}
