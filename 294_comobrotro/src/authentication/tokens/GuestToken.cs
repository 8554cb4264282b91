/*
 * A destroyable token for the fixed Guest name, with no account identity.
 */
using System;

namespace com.obrotro.authentication.tokens {
    [Serializable]
    public sealed class GuestToken : AccessToken {

        private const String GuestUserName = "Guest";

        public string UserIdentity {
            get {
                checkState();
                return GuestUserName;
            }
        }

        public string ShortUserName {
            get {
                checkState();
                return GuestUserName;
            }
        }

        public AccountIdentity AccountIdentity {
            get {
                checkState();
                // Guests have no account, so this yields null rather than an AccountIdentity.
                return null;
            }
        }

        public void destroy() {
            destroyed = true;
        }

        private void checkState() {
            if(destroyed) {
                throw new InvalidOperationException("Attempting to use a destroyed Access Token");
            }
        }

        /// <summary>
        /// volatile makes the flag set by destroy visible to checkState on other threads without
        /// locking; once set it is never cleared.
        /// </summary>
        private volatile bool destroyed = false;
    }
}
