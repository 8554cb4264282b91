/*
 * Password credentials for a user principal name, which must contain '@', plus optional user and
 * group SIDs that start null and can be set later. Name parts are derived from the UPN on each
 * call, and serialization adds the UPN and SIDs to the password fields written by the base class.
 */
using System;
using System.Runtime.Serialization;

namespace com.obrotro.authentication.tokens {

    [Serializable]
    public class UPNCredentials : ChangeablePasswordBasedAccessToken, SIDBasedToken, ISerializable {

		public UPNCredentials(String upn, string password) {
			if(string.IsNullOrEmpty(upn)) {
				throw new ArgumentNullException("upn");
			}
			if(password == null) {
				throw new ArgumentException("password");
			}
			if(upn.IndexOf('@') < 0) {
				throw new ArgumentException("UPNs must contain an '@' character", "upn");
			}

			this.upn = upn;
			this.password = password.ToCharArray();
		}

		#region AuthenticationCredential methods
		public override string UserIdentity {
			get {
				checkState();
				return upn;
			}
		}

		public override string ShortUserName {
			get {
				checkState();
				return upn.Substring(0, upn.LastIndexOf('@'));
			}
		}

		public string FullDomain {
			get {
				checkState();
				return upn.Substring(upn.LastIndexOf('@')+1);	// Fine even if there's no @ in the upn
			}
		}

		public string ShortDomain {
			get {
				checkState();
				string fd = FullDomain;
				int index = fd.IndexOf('.');
				if(index >= 0) {
					return fd.Substring(0, index);
				} else {
					return fd;
				}
			}
		}

		public override AccountIdentity AccountIdentity {
			get {
				// Unlike the other getters this does not call checkState, so it still works after
				// destroy; the authority is null because the UPN holds the domain.
				return new AccountIdentity(upn, null, AccountIdentity.TYPE_NT);
			}
		}
		#endregion


		#region PasswordBasedAccessToken methods
		public string UPN {
			get {
				checkState();
				return upn;
			}
		}
        #endregion

		#region SIDBasedToken extended members

		public string UserSid {
			get {
				checkState();
				return userSid;
			}
			set {
				checkState();
				userSid = value;
			}
		}

		public string[] GroupSids {
			get {
				checkState();
				return groupSids;
			}
			set {
				checkState();
				groupSids = value;
			}
		}

		#endregion


		/** Deserialization constructor */
        public UPNCredentials(SerializationInfo information, StreamingContext context)
            : base(information, context) {
            // The base constructor has already restored the password and expiry flag; these keys
            // match the ones GetObjectData writes.
            this.upn = (string)information.GetValue("upn", typeof(string));
			this.userSid = (string)information.GetValue("userSid", typeof(string));
			this.groupSids = (string[])information.GetValue("groupSids", typeof(string[]));
		}

        /// <summary>
        /// Because this class lists ISerializable again, the interface maps to this new method, so
        /// serialization writes the base fields and then these.
        /// </summary>
        public new void GetObjectData(SerializationInfo information, StreamingContext context) {
			base.GetObjectData(information, context);
            information.AddValue("upn", upn);
			information.AddValue("userSid", userSid);
			information.AddValue("groupSids", groupSids);
		}


        private readonly string upn;
		private string[] groupSids;
		private string userSid;
	}
}
