/*
 * Typesafe enum of access token validation outcomes, with nine shared instances: two marked
 * successful and seven failing. Each instance carries a printable name and an IsSuccess flag. The
 * private constructor keeps the set closed, and because Equals is not overridden, two results are
 * equal only when they are the same field.
 */
namespace com.obrotro.wing.types
{
    public sealed class AccessTokenValidationResult
    {
        public static readonly AccessTokenValidationResult SUCCESS = new AccessTokenValidationResult("success", true);
        /// <summary>
        /// Counts as success even though the token is in its expiry period, so checks on IsSuccess
        /// alone let it through.
        /// </summary>
        public static readonly AccessTokenValidationResult SUCCESS_IN_EXPIRY_PERIOD
                                                            = new AccessTokenValidationResult("success-in-expiry-period", true);

        public static readonly AccessTokenValidationResult FAILED = new AccessTokenValidationResult("failed", false);
        public static readonly AccessTokenValidationResult FAILED_NOT_LICENSED
                                                                = new AccessTokenValidationResult("failed-not-licensed", false);
        public static readonly AccessTokenValidationResult FAILED_SECRET_EXPIRED
                                                                = new AccessTokenValidationResult("failed-secret-expired", false);
        public static readonly AccessTokenValidationResult FAILED_ACCOUNT_EXPIRED 
                                                                = new AccessTokenValidationResult("failed-account-expired", false);
        public static readonly AccessTokenValidationResult FAILED_ACCOUNT_LOCKED_OUT
                                                                = new AccessTokenValidationResult("failed-account-locked-out", false);
        public static readonly AccessTokenValidationResult FAILED_ACCOUNT_DISABLED
                                                                = new AccessTokenValidationResult("failed-account-disabled", false);
        public static readonly AccessTokenValidationResult FAILED_OUTSIDE_LOGIN_HOURS
                                                                = new AccessTokenValidationResult("failed-outside-login-hours", false);

        /// <summary>
        /// Hyphenated lowercase text such as failed-not-licensed, returned by ToString.
        /// </summary>
        private readonly string name;

        public bool IsSuccess { get; private set; }

        private AccessTokenValidationResult(string name, bool isSuccess)
        {
            this.name = name;
            // IsSuccess has a private setter and is only assigned here, so it never changes after
            // construction.
            IsSuccess = isSuccess;
        }

        public override string ToString()
        {
            return name;
        }

    }
}
