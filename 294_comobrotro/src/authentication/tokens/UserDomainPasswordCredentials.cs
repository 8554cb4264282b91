/*
 * Password credentials for a user name and domain, where the domain may be empty (the two-argument
 * constructor passes an empty string), plus optional user and group SIDs set after construction.
 * UserIdentity joins domain and user with a backslash, and serialization stores the name, domain
 * and SIDs alongside the base class's encoded password.
 */
using System;
using System.Security.Principal;
using System.Runtime.Serialization;

namespace com.obrotro.authentication.tokens {
    [Serializable]
    public class UserDomainPasswordCredentials : ChangeablePasswordBasedAccessToken, SIDBasedToken, ISerializable {

        public UserDomainPasswordCredentials(string user, string domain, string password) {
            if(string.IsNullOrEmpty(user)) {
                throw new ArgumentNullException("user");
            }
            // A null domain is rejected but an empty one is allowed, unlike user, which must be
            // non-empty.
            if(domain == null) {
                throw new ArgumentNullException("domain");
            }
            if(password == null) {
                throw new ArgumentNullException("password");
            }

            this.user = user;
            this.domain = domain;
            this.password = password.ToCharArray();
        }

        /** Convenience constructor for an empty domain. */
        public UserDomainPasswordCredentials(string user, string password)
            : this(user, "", password) {
		}


		#region Method overrides

		public override string UserIdentity {
			get {
				checkState();
                return domain.Length > 0 ? domain + '\\' + user : user;
			}
		}

		public override string ShortUserName {
			get {
				// Delegates to User, which performs the destroyed check.
				return User;
			}
		}

		#endregion

		#region getters and setters

		public string User {
			get {
                checkState();
				return user;
			}
		}

		public string Domain {
			get {
                checkState();
				return domain;
			}
		}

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

		public override AccountIdentity AccountIdentity {
			get {
				// Passes a null authority type, unlike the NT-typed tokens, and skips checkState,
				// so it also works after destroy.
				return new AccountIdentity(user, domain, null);
			}
		}
		#endregion


		#region Serialization
		/** Deserialization constructor */
        public UserDomainPasswordCredentials(SerializationInfo information, StreamingContext context)
            : base(information, context) {
			// The base constructor has already restored the password; these keys must match the
			// ones GetObjectData writes.
			this.user = (string)information.GetValue("user", typeof(string));
			this.domain = (string)information.GetValue("domain", typeof(string));
			this.userSid = (string)information.GetValue("userSid", typeof(string));
			this.groupSids = (string[])information.GetValue("groupSids", typeof(string[]));
		}

		/// <summary>
		/// This class re-lists ISerializable, so interface calls reach this method, which chains to
		/// the base before adding its own four values.
		/// </summary>
		public new void GetObjectData(SerializationInfo information, StreamingContext context) {
			base.GetObjectData(information, context);
			information.AddValue("user", user);
			information.AddValue("domain", domain);
			information.AddValue("userSid", userSid);
			information.AddValue("groupSids", groupSids);
		}
		#endregion


        private readonly string user;
        private readonly string domain;

		// SIDBasedToken parts
		private string[] groupSids;
		private string userSid;
	}
}
