using System;
using com.obrotro.wing.types;
using com.obrotro.wing.core.xmlclient.types;
using AccessToken = com.obrotro.authentication.tokens.AccessToken;

namespace com.obrotro.wing.core.xmlclient.util
{
    /// <summary>
    /// Class to convert a Charlotte transfer error code, either return, domain or app, into a well-known
    /// constant value in the Java API.  This and any other conversion from our internal error format
    /// to that used by the rest of Ifolder, should be done at the edge, i.e. in the Java layers,
    /// thereby keeping the core API product layers independent of the Java layer.
    /// </summary>
    public static class AccessStatusConverter
    {
        /// <summary>
        /// Returns null for every error ID not listed, so callers must treat null as "not an
        /// access-token failure". Bad credentials and an unknown user both give plain FAILED and
        /// cannot be told apart afterwards.
        /// </summary>
        public static AccessTokenValidationResult convertToCode(TransactionStatusException tse)
        {
            AccessTokenValidationResult ret = null;
            if (tse.isEqual(TransactionStatusException.ErrorId_CharlotteErrorAccountDisabled))
            {
                ret = AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED;
            }
            else if (tse.isEqual(TransactionStatusException.ErrorId_CharlotteErrorAccountLockedOut))
            {
                ret = AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT;
            }
            else if (tse.isEqual(TransactionStatusException.ErrorId_CharlotteErrorCredentialsExpired))
            {
                // Expired credentials count as an expired account. Only "must change" maps to an
                // expired secret.
                ret = AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED;
            }
            else if (tse.isEqual(TransactionStatusException.ErrorId_CharlotteErrorCredentialsMustChange))
            {
                ret = AccessTokenValidationResult.FAILED_SECRET_EXPIRED;
            }
            else if (tse.isEqual(TransactionStatusException.ErrorId_CharlotteErrorInvalidLogonHours))
            {
                ret = AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS;
            }
            else if (tse.isEqual(TransactionStatusException.ErrorId_CharlotteErrorBadCredentials))
            {
                ret = AccessTokenValidationResult.FAILED;
            }
            else if (tse.isEqual(TransactionStatusException.ErrorId_UserNotFound))
            {
                ret = AccessTokenValidationResult.FAILED;
            }
         
            return ret;
        }

        public static AccessTokenException convertToException(
            TransactionStatusException tse,
            String msg,
            AccessToken token,
            String sourceName,
            AccessTokenValidator validator,
            PasswordChanger changer)
        {
            // Stays null when the error ID has no mapped code.
            AccessTokenException ret = null;
            AccessTokenValidationResult code = convertToCode(tse);
            if (code != null)
            {
                // Only the expired-secret case carries the password changer. Every other mapped
                // code becomes an AccessTokenInvalidException with that code.
                if (code == AccessTokenValidationResult.FAILED_SECRET_EXPIRED)
                {
                    ret = new PasswordExpiredException(msg, token, sourceName, validator, changer, tse);
                }
                else
                {
                    ret = new AccessTokenInvalidException(msg, token, sourceName, validator, code, tse);
                }
            }

            return ret;
        }
    }
}
