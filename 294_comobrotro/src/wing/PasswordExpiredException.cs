/*
 * Signals an access token rejected because its secret expired, always passing
 * FAILED_SECRET_EXPIRED to the base and carrying a PasswordChanger for the caller.
 */
using System;
using com.obrotro.authentication.tokens;

namespace com.obrotro.wing
{
    public class PasswordExpiredException : AccessTokenInvalidException
    {
        /// <summary>
        /// Public and not readonly, so code can replace it after construction, and
        /// getPasswordChanger then returns the new value.
        /// </summary>
        public PasswordChanger changer;

        public PasswordExpiredException(string msg, AccessToken token, string sourceName, AccessTokenValidator validator, PasswordChanger changer, Exception cause)
            : base(msg, token, sourceName, validator, com.obrotro.wing.types.AccessTokenValidationResult.FAILED_SECRET_EXPIRED, cause)
        {
            this.changer = changer;
        }

        public PasswordChanger getPasswordChanger()
        {
            return changer;
        }
    }
}
