/*
 * Exception for an access-token failure that may carry the AccessToken involved; getToken returns
 * null when the constructor without a token was used.
 */
using System;

using com.obrotro.authentication.tokens;

namespace com.obrotro.wing {
    public class AccessTokenException : Exception {
        private readonly AccessToken token;

        public AccessTokenException(String msg, Exception cause)
           : base(msg, cause) {}

        public AccessTokenException(String msg, AccessToken token, Exception cause)
           : base(msg, cause) {
            this.token = token;
        }

        public AccessToken getToken() {
            return token;
        }
    }
}
