/*
 * Translates launch and credential failures into short string keys, and credential keys back into
 * exceptions. GetLaunchErrorKey is the entry point: it tests the exception type, hands token
 * failures to GetAuthErrorMessageKey and desktop failures to GetDesktopErrorMessageKey.
 * GetAuthErrorMessageKey maps an invalid token's reason through its enum overload.
 * ConvertToAuthenticationException goes the other way, turning a credential or account key into
 * BadPasswordException or BadAccountException. The only shared state is the tracer, used for
 * verbose and warning output.
 */
using System;
using com.obrotro.wing;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Specializations;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class ErrorCodes
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// These values are the keys handed back to callers and the strings
        /// ConvertToAuthenticationException matches, ignoring case, so changing a value changes
        /// both sides.
        /// </summary>
        public const string DEFAULT_RESOURCE_ERROR_KEY = "ResourceError";

        public const string APP_REMOVED_ERROR_KEY = "AppRemoved";

        public const string NO_MORE_ACTIVE_SESSIONS_ERROR_KEY = "NoMoreActiveSessions";

        public const string GENERAL_APP_LAUNCH_ERROR_KEY = "GeneralAppLaunchError";

        public const string CREDENTIALS_MUST_CHANGE_ERROR_KEY = "CredentialsMustChange";

        public const string GENERAL_CREDENTIALS_FAILURE_ERROR_KEY = "GeneralCredentialsFailure";

        public const string INVALID_CREDENTIALS_ERROR_KEY = "InvalidCredentials";

        public const string CREDENTIALS_EXPIRED_ERROR_KEY = "CredentialsExpired";

        public const string ACCOUNT_LOCKED_OUT_ERROR_KEY = "AccountLockedOut";

        public const string ACCOUNT_DISABLED_ERROR_KEY = "AccountDisabled";

        public const string INVALID_LOGON_HOURS_ERROR_KEY = "InvalidLogonHours";

        public const string NOT_LICENSED_ERROR_KEY = "NotLicensed";

        public const string UNAVAILABLE_DESKTOP_ERROR_KEY = "UnavailableDesktop";

        public const string COULD_NOT_CONNECT_TO_WORKSTATION_ERROR_KEY = "CouldNotConnectToWorkstation";

        public const string WORKSTATION_IN_MAINTENANCE_ERROR_KEY = "WorkstationInMaintenance";


        /// <summary>
        /// Throws only for credential and account keys and returns quietly for every other key,
        /// including NotLicensed, AppRemoved and the desktop keys. For example,
        /// FAILED_SECRET_EXPIRED maps to CredentialsMustChange, which throws BadPasswordException,
        /// while FAILED_NOT_LICENSED maps to NotLicensed and throws nothing. As an extension on
        /// string, a null errorCode fails on the first Equals call.
        /// </summary>
        public static void ConvertToAuthenticationException(this string errorCode)
        {
            if (errorCode.Equals(ErrorCodes.CREDENTIALS_MUST_CHANGE_ERROR_KEY, StringComparison.OrdinalIgnoreCase) ||
                errorCode.Equals(ErrorCodes.GENERAL_CREDENTIALS_FAILURE_ERROR_KEY, StringComparison.OrdinalIgnoreCase) ||
                errorCode.Equals(ErrorCodes.CREDENTIALS_EXPIRED_ERROR_KEY, StringComparison.OrdinalIgnoreCase) ||
                errorCode.Equals(ErrorCodes.INVALID_CREDENTIALS_ERROR_KEY, StringComparison.OrdinalIgnoreCase))
            {
                throw new BadPasswordException();
            }
            else if (errorCode.Equals(ErrorCodes.ACCOUNT_LOCKED_OUT_ERROR_KEY, StringComparison.OrdinalIgnoreCase) || 
                errorCode.Equals(ErrorCodes.ACCOUNT_DISABLED_ERROR_KEY, StringComparison.OrdinalIgnoreCase) ||
                errorCode.Equals(ErrorCodes.INVALID_LOGON_HOURS_ERROR_KEY, StringComparison.OrdinalIgnoreCase)) 
            {
                throw new BadAccountException();
            }
        }


        /// <summary>
        /// The type tests run in order and the first match wins, so an exception type that passes
        /// more than one test gets the earlier key. A null exception passes none of them and yields
        /// GeneralAppLaunchError after the warning.
        /// </summary>
        public static string GetLaunchErrorKey(Exception exception)
        {
            tracer.WriteVerbose("Launch failure with exception: {0}", exception);
            if (exception is AccessTokenException)
            {
                return GetAuthErrorMessageKey((AccessTokenException)exception);
            }
            if (exception is NoSuchResourceException)
            {
                return APP_REMOVED_ERROR_KEY;
            }
            if (exception is DesktopUnavailableException)
            {
                return GetDesktopErrorMessageKey((DesktopUnavailableException)exception);
            }
            if (exception is ResourceUnavailableException)
            {
                return DEFAULT_RESOURCE_ERROR_KEY;
            }
            if (exception is SessionLimitExceededException)
            {
                return NO_MORE_ACTIVE_SESSIONS_ERROR_KEY;
            }
            tracer.WriteWarning("Launch failure with unknown exception type: {0}", exception);
            return GENERAL_APP_LAUNCH_ERROR_KEY;
        }

        public static string GetAuthErrorMessageKey(AccessTokenException exception)
        {
            tracer.WriteVerbose("Auth failure with exception: {0}", exception);
            // PasswordExpiredException is tested before AccessTokenInvalidException, so a type
            // satisfying both yields CredentialsMustChange rather than a reason-based key.
            if (exception is PasswordExpiredException)
            {
                return CREDENTIALS_MUST_CHANGE_ERROR_KEY;
            }
            if (exception is AccessTokenInvalidException)
            {
                // The reason is resolved by the enum overload below, where an unlisted reason ends
                // in GeneralCredentialsFailure without the warning logged by this method's
                // fallback.
                return GetAuthErrorMessageKey(((AccessTokenInvalidException)exception).getReason());
            }
            tracer.WriteWarning("Auth failure with unknown exception type: {0}", exception);
            return GENERAL_CREDENTIALS_FAILURE_ERROR_KEY;
        }



        /// <summary>
        /// FAILED_SECRET_EXPIRED here and PasswordExpiredException above both lead to
        /// CredentialsMustChange, whereas FAILED_ACCOUNT_EXPIRED gives CredentialsExpired. Any
        /// value not listed falls back to GeneralCredentialsFailure.
        /// </summary>
        public static string GetAuthErrorMessageKey(AccessTokenValidationResult atvr)
        {
            if (atvr == AccessTokenValidationResult.FAILED)
            {
                return INVALID_CREDENTIALS_ERROR_KEY;
            }
            if (atvr == AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED)
            {
                return CREDENTIALS_EXPIRED_ERROR_KEY;
            }
            if (atvr == AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT)
            {
                return ACCOUNT_LOCKED_OUT_ERROR_KEY;
            }
            if (atvr == AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED)
            {
                return ACCOUNT_DISABLED_ERROR_KEY;
            }
            if (atvr == AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS)
            {
                return INVALID_LOGON_HOURS_ERROR_KEY;
            }
            if (atvr == AccessTokenValidationResult.FAILED_SECRET_EXPIRED)
            {
                return CREDENTIALS_MUST_CHANGE_ERROR_KEY;
            }
            if (atvr == AccessTokenValidationResult.FAILED_NOT_LICENSED)
            {
                return NOT_LICENSED_ERROR_KEY;
            }
            return GENERAL_CREDENTIALS_FAILURE_ERROR_KEY;
        }

        public static string GetDesktopErrorMessageKey(DesktopUnavailableException exception)
        {
            // The argument is dereferenced at once, so null throws here. GetLaunchErrorKey only
            // calls this after a type test, which rules null out.
            DesktopUnavailableErrorType ecode = exception.ErrorType;
            if (ecode == DesktopUnavailableErrorType.NO_AVAILABLE_WORKSTATION)
            {
                return UNAVAILABLE_DESKTOP_ERROR_KEY;
            }
            if (ecode == DesktopUnavailableErrorType.CONNECTION_REFUSED)
            {
                return COULD_NOT_CONNECT_TO_WORKSTATION_ERROR_KEY;
            }
            if (ecode == DesktopUnavailableErrorType.WORKSTATION_IN_MAINTENANCE)
            {
                return WORKSTATION_IN_MAINTENANCE_ERROR_KEY;
            }
            // Other error types share ResourceError with ResourceUnavailableException in
            // GetLaunchErrorKey.
            return DEFAULT_RESOURCE_ERROR_KEY;
        }
    }
}
