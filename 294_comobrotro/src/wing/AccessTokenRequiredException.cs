/*
 * Access-token exception for a request that presented no token. It records the source name and
 * validator but never a token, so getToken returns null. Its fields are public and writable, so
 * the getters return whatever was last assigned.
 */
using System;

namespace com.obrotro.wing {
    public class AccessTokenRequiredException : AccessTokenException {
        public String sourceName;
        public AccessTokenValidator validator;

        public AccessTokenRequiredException(String msg, String sourceName, AccessTokenValidator validator, Exception cause = null)
           : base(msg, cause) {
            this.sourceName = sourceName;
            this.validator = validator;
        }

        public String getSourceName() {
            return sourceName;
        }

        public AccessTokenValidator getAccessTokenValidator() {
            return validator;
        }
    }
}
