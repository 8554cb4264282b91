/*
 * Access-token exception raised when a presented token is judged invalid. It records the token,
 * the source name, the validator that checked the token and the validation result that explains
 * the rejection. The token is held by the base class and the rest here; all are set once in the
 * constructor and read through getters.
 */
using System;

using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;

namespace com.obrotro.wing {
    public class AccessTokenInvalidException : AccessTokenException {
        private readonly String sourceName; // name of resource (server farm) requested without a valid access token
        private readonly AccessTokenValidator validator;
        private readonly AccessTokenValidationResult reason;

        public AccessTokenInvalidException(String msg, AccessToken token, String sourceName, AccessTokenValidator validator, AccessTokenValidationResult reason, Exception cause)
           : base(msg, token, cause) {
            this.sourceName = sourceName;
            this.validator = validator;
            this.reason = reason;
        }

        public String getSourceName() {
            return sourceName;
        }

        public AccessTokenValidator getAccessTokenValidator() {
            return validator;
        }

        public AccessTokenValidationResult getReason() {
            return reason;
        }
    }
}
