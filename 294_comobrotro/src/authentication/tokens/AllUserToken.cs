/*
 * A fixed, destroyable token for the shared all-user name: both name properties return that
 * constant and it carries no account identity.
 */
using System;

namespace com.obrotro.authentication.tokens {
	[Serializable]
	public sealed class AllUserToken : AccessToken, SupportsTicketing {
		public string UserIdentity {
			get {
				checkState();
				return USER_NAME;
			}
		}

		public string ShortUserName {
			get {
				checkState();
				return USER_NAME;
			}
		}

		public AccountIdentity AccountIdentity {
			get {
				checkState();
				return null;
			}
		}

		public void destroy() {
			isDestroyed = true;
		}

		public bool UsesTicketing {
			// Does not check the destroyed flag, so it still answers true after destroy.
			get { return true; }
		}

		private void checkState() {
			if(isDestroyed) {
				throw new InvalidOperationException("Attempting to use destroyed Access Token");
			}
		}

		private const String USER_NAME = "All-user";

		private Boolean isDestroyed = false;
	}
}
