using System;
using com.obrotro.wing;
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors
{
    /// <summary>
    /// helper functions to extract error messages from Wing access token exceptions
    /// </summary>
    public static class PnaAccessTokenExceptionHelper
    {
        /// <summary>
        /// legacy pna error key constants that must be produced to trigger password change
        /// </summary>

        public const string ErrorCredentialsExpired = "CharlotteErrorCredentialsExpired";
        public const string ErrorAccountLockedOut = "CharlotteErrorAccountLockedOut";
        public const string ErrorAccountDisabled = "CharlotteErrorAccountDisabled";
        public const string ErrorInvalidLogonHours = "CharlotteErrorInvalidLogonHours";
        public const string ErrorCredentialsMustChange = "CharlotteErrorCredentialsMustChange";
        public const string ErrorBadCredentials = "CharlotteErrorBadCredentials";

        /// <summary>
        /// wing error key constants
        /// </summary>
        public const string WingErrorGeneralCredentialsFailure = "GeneralCredentialsFailure";
        public const string WingErrorNotLicensed = "NotLicensed";
        public const string WingErrorCredentialsMustChange = "CredentialsMustChange";
        public const string WingErrorInvalidLogonHours = "InvalidLogonHours";
        public const string WingErrorAccountDisabled = "AccountDisabled";
        public const string WingErrorAccountLockedOut = "AccountLockedOut";
        public const string WingErrorCredentialsExpired = "CredentialsExpired";
        public const string WingErrorInvalidCredentials = "InvalidCredentials";


        /// <summary>
        /// handle an WING access token exception and export a pna format exception for reporting to pna plugins
        /// </summary>
        /// <param name="ate">the origianl wing access token exception</param>
        /// <param name="method">method name of caller for diagnostic reasons</param>
        /// <returns>a pna format exception</returns>
        public static PnaResourcesException HandleException(AccessTokenException ate, string method)
        {
            TraceHelper.Tracer.WriteError("PnaResourcesLogic: {0} AccessTokenException", method);
            // The legacy key becomes the exception message key while the original exception is
            // kept as the inner cause.
            string legacyKey = GetLegacyAuthErrorKey(ate);
            return new PnaResourcesException(legacyKey, ate);
        }

        /// <summary>
        /// convert a wing access token exception into a legacy pna error key message for client to use
        /// </summary>
        /// <param name="ate">the access token exception</param>
        /// <returns>a pna error key string</returns>
        private static string GetLegacyAuthErrorKey(AccessTokenException ate)
        {
            // first get WING message
            string wingKey = GetAuthErrorMessageKey(ate);

            // map WING message to legacy message
            string legacyKey;
            // Constant-first Equals keeps this null-tolerant if wingKey is ever null.
            if (WingErrorCredentialsExpired.Equals(wingKey))
            {
                legacyKey = ErrorCredentialsExpired;
            }
            else if (WingErrorAccountLockedOut.Equals(wingKey))
            {
                legacyKey = ErrorAccountLockedOut;
            }
            else if (WingErrorAccountDisabled.Equals(wingKey))
            {
                legacyKey = ErrorAccountDisabled;
            }
            else if (WingErrorInvalidLogonHours.Equals(wingKey))
            {
                legacyKey = ErrorInvalidLogonHours;
            }
            else if (WingErrorCredentialsMustChange.Equals(wingKey))
            {
                // PasswordExpiredException and FAILED_SECRET_EXPIRED both arrive here, so both ask
                // the client for a password change.
                legacyKey = ErrorCredentialsMustChange;
            }
            else
            {
                // InvalidCredentials, NotLicensed and GeneralCredentialsFailure have no legacy
                // counterpart and all collapse to bad credentials.
                legacyKey = ErrorBadCredentials;
            }
            TraceHelper.Tracer.WriteInformation("PnaAccessTokenExceptionHelper: legacy key translate: {0} -> {1}", wingKey, legacyKey);
            return legacyKey;
        }

        /// <summary>
        /// get a Wing message key from a wing access token exception
        /// </summary>
        private static string GetAuthErrorMessageKey(AccessTokenException ate)
        {
            string retval;
            // PasswordExpiredException is checked before AccessTokenInvalidException; if it
            // derives from that type, reordering would change the result.
            if (ate is PasswordExpiredException)
            {
                retval = WingErrorCredentialsMustChange;
                TraceHelper.Tracer.WriteVerbose("PnaAccessTokenExceptionHelper: PasswordExpiredException -> {0}", retval);
            }
            else if (ate is AccessTokenInvalidException)
            {
                // Delegates to the overload taking the validation result, so the reason carried by
                // the exception decides the key.
                retval = GetAuthErrorMessageKey(((AccessTokenInvalidException)ate).getReason());
            }
            else
            {
                retval = WingErrorGeneralCredentialsFailure;
                TraceHelper.Tracer.WriteVerbose("PnaAccessTokenExceptionHelper: Non-specific error -> {0}", retval);
            }
            return retval;
        }

        /// <summary>
        /// convert an access token validation result to a Wing result message key
        /// </summary>
        /// <param name="atvr">access token validation result</param>
        /// <returns>a wing error key</returns>
        private static string GetAuthErrorMessageKey(AccessTokenValidationResult atvr)
        {
            string retval;
            if (atvr == AccessTokenValidationResult.FAILED)
            {
                retval = WingErrorInvalidCredentials;
            }
            else if (atvr == AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED)
            {
                retval = WingErrorCredentialsExpired;
            }
            else if (atvr == AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT)
            {
                retval = WingErrorAccountLockedOut;
            }
            else if (atvr == AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED)
            {
                retval = WingErrorAccountDisabled;
            }
            else if (atvr == AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS)
            {
                retval = WingErrorInvalidLogonHours;
            }
            else if (atvr == AccessTokenValidationResult.FAILED_SECRET_EXPIRED)
            {
                retval = WingErrorCredentialsMustChange;
            }
            else if (atvr == AccessTokenValidationResult.FAILED_NOT_LICENSED)
            {
                retval = WingErrorNotLicensed;
            }
            else
            {
                retval = WingErrorGeneralCredentialsFailure;
            }
            // Null is handled separately here because calling ToString on it would throw.
            if (atvr == null)
            {
                TraceHelper.Tracer.WriteVerbose("PnaAccessTokenExceptionHelper: validation result null -> {0}", retval);
            }
            else
            {
                TraceHelper.Tracer.WriteVerbose("PnaAccessTokenExceptionHelper: validation result {0} -> {1}", atvr.ToString(), retval);
            }
            return retval;
        }
    }
}
